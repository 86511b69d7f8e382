/*
 * Fades an object by setting one alpha target, chosen in order: its CanvasGroup, else every
 * Graphic on it, else its renderer's material. Sample lerps between from and to and writes the
 * result through value.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the object's canvas group, else its UI graphics, else its renderer's material.
/// </summary>
public class UITweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	
	public float value
	{
		get
		{
			CanvasGroup group = GetComponent<CanvasGroup>();
			if (group != null) return group.alpha;
			Graphic graphic = GetComponent<Graphic>();
			if (graphic != null) return graphic.color.a;
			Renderer rend = GetComponent<Renderer>();
			return (rend != null && rend.sharedMaterial != null) ? rend.material.color.a : 1f;
		}
		set
		{
			CanvasGroup group = GetComponent<CanvasGroup>();
			if (group != null)
			{
				group.alpha = value;
				return;
			}
			Graphic[] graphics = GetComponents<Graphic>();
			foreach (Graphic graphic in graphics)
			{
				Color color = graphic.color;
				color.a = value;
				graphic.color = color;
			}
			Renderer rend = GetComponent<Renderer>();
			// The material is skipped whenever a Graphic was faded, keeping the same order the
			// getter reads in.
			if (graphics.Length == 0 && rend != null && rend.sharedMaterial != null)
			{
				Color color = rend.material.color;
				color.a = value;
				rend.material.color = color;
			}
		}
	}
	
	protected override void Sample(float factor)
	{
		// For example, from 1, to 0 and factor 0.25 give alpha 0.75.
		value = Mathf.Lerp(from, to, factor);
	}
}
