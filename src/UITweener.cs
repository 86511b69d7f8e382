using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base of the UITween components: while enabled, after delay seconds, moves from its start to
/// its end value over duration seconds, then disables itself and calls onFinished once.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay = 0f;
	public bool ignoreTimeScale = true;
	public UnityEvent onFinished = new UnityEvent();
	
	private float elapsed;
	
	/// <summary>
	/// Back to the start value, with the delay to wait again.
	/// </summary>
	public void ResetToBeginning()
	{
		elapsed = 0f;
		Sample(0f);
	}
	
	public void PlayForward()
	{
		enabled = true;
	}
	
	protected virtual void Update()
	{
		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (elapsed < delay)
			return;
		float factor = (duration > 0f) ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
		Sample(factor);
		if (factor >= 1f)
		{
			enabled = false;
			if (onFinished != null)
				onFinished.Invoke();
		}
	}
	
	/// <summary>
	/// Applies the value at factor, 0 the start and 1 the end.
	/// </summary>
	protected abstract void Sample(float factor);
}
