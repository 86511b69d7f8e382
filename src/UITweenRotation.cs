using UnityEngine;

/// <summary>
/// Turns the object's transform between two sets of Euler angles.
/// </summary>
public class UITweenRotation : UITweener
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;
	
	protected override void Sample(float factor)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
