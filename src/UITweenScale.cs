using UnityEngine;

/// <summary>
/// Scales the object's transform.
/// </summary>
public class UITweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
	
	protected override void Sample(float factor)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}
