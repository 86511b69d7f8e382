/*
 * Fades an info pin in and out with one UITweenAlpha, using separate serialized durations, and
 * plays a sound on each fade-in. Awake hides the pin by zeroing the CanvasGroup alpha and
 * disabling the tween; Start adds an AudioSource that holds lightOnSound. SetVisible only gates
 * that sound: LightOn still fades in when isVisible is false.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIInfoPinController.
/// </summary>

public class UIInfoPinController : MonoBehaviour
{
	private CanvasGroup canvasGroup;
	private UITweenAlpha tweenAlpha;

	[SerializeField]
	private float lightOnDuration = 0.5f;
	[SerializeField]
	private float lightOffDuration = 0.5f;

    [SerializeField]
    private AudioClip lightOnSound;

    private AudioSource lightOnSource;

    private bool isVisible = true;

    private Image[] allChildren;

	public void Awake()
	{
        isVisible = true;

		canvasGroup = GetComponent<CanvasGroup>();

		if (canvasGroup != null)
		{
			canvasGroup.alpha = 0f;
		}

		tweenAlpha = GetComponent<UITweenAlpha>();

		if (tweenAlpha != null)
		{
			tweenAlpha.enabled = false;
		}
	}

    public void Start()
    {
        lightOnSource = gameObject.AddComponent<AudioSource>();
        lightOnSource.playOnAwake = false;
        lightOnSource.clip = lightOnSound;
    }

	public void LightOn()
	{
		if (tweenAlpha != null)
		{
			tweenAlpha.enabled = true;

			tweenAlpha.from = 0f;
			tweenAlpha.to = 1f;
			tweenAlpha.duration = lightOnDuration;

			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();
		}

        // The source is created in Start, so a LightOn call before Start fades in silently.
        if (lightOnSource != null && isVisible == true)
        {
            lightOnSource.Play();
        }
	}

	public void LightOff()
	{
		if (tweenAlpha != null)
		{
			tweenAlpha.enabled = true;

			tweenAlpha.from = 1f;
			tweenAlpha.to = 0f;
			tweenAlpha.duration = lightOffDuration;

			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();
		}		
	}

    public void SetVisible(bool isVisible)
    {
        this.isVisible = isVisible;
    }
}
