using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tints the object's UI graphics, else its renderer's material.
/// </summary>
public class UITweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	
	protected override void Sample(float factor)
	{
		Color color = Color.Lerp(from, to, factor);
		Graphic[] graphics = GetComponents<Graphic>();
		foreach (Graphic graphic in graphics)
			graphic.color = color;
		Renderer rend = GetComponent<Renderer>();
		if (graphics.Length == 0 && rend != null && rend.sharedMaterial != null)
			rend.material.color = color;
	}
}
