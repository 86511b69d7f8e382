/*
 * A timed press target. Once shown, Activate fades in the timing ring, and when that fade's
 * animation event fires, LateUpdate shrinks the ring from initialScale to targetScale over a
 * randomized duration. A press while the scale lies in the valid zone is a hit, and running out of
 * time publishes an expiry notification. Evaluate shows the matching feedback image, and when that
 * animation ends Deactivate hides the button, which lets the controller start the next round.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigameQTEButton : MinigameButton
{
	#region Editor variables
	[SerializeField]
	private Vector2 durationVar = new Vector2(-0.5f, 0.5f);
	[SerializeField]
	private float duration = 2.0f;
	[SerializeField]
	private Vector3 initialScale = new Vector3(1.2f, 1.2f, 1.2f);
	[SerializeField]
	private Vector3 targetScale = new Vector3(0.46f, 0.46f, 0.46f);
	[SerializeField]
	private Color initialColor = new Color(1.0f, 1.0f, 1.0f, 0.7f);
	[SerializeField]
	private Color finalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	[SerializeField]
	private Image timingImage;
	[SerializeField]
	private UITweenAlpha timingTweenAlpha;
	[SerializeField]
	private Image minigameOK;
	[SerializeField]
	private Image minigameFailed;
	#endregion

	#region Notification names
	public static readonly string ButtonWasPressedNotification	= "MinigameQTEButtonWasPressed";
	public static readonly string ButtonDidExpireNotification	= "MinigameButtonDidExpire";
	#endregion

	#region Instance variables
	/// <summary>
	/// Bounds of the scale window that counts as a hit, compared against actualValue; they are
	/// fixed, not editor settings.
	/// </summary>
	private float		maximumValue = 0.67f;
	private float		minimumValue = 0.46f;
	/// <summary>
	/// Current uniform scale of the timing image, driven by the x components of initialScale and
	/// targetScale.
	/// </summary>
	private float		actualValue;
	private float		actualDuration;
	private bool		activeStatus;
	private bool		performAnimation;
	private float		elapsed;
	
	private Transform	xform;

	private UITweenAlpha	tweenAlphaOK;
	private UITweenAlpha	tweenAlphaFailed;
	#endregion

	#region Properties
	public bool InsideValidZone
	{
		get
		{
			// With the default scales the ring shrinks from 1.2 to 0.46 and crosses 0.67 at t of
			// about 0.72, so roughly the last 28 percent of the round counts as a hit. The lower
			// bound is exclusive.
			return ((actualValue > minimumValue) && (actualValue <= maximumValue));
		}
	}
	#endregion


	#region MonoBehaviour methods
	public override void Awake()
	{
		base.Awake();

		// Keeps the fade-in from playing until Activate starts it.
		if (timingTweenAlpha != null)
		{
			timingTweenAlpha.enabled = false;
		}

		if (minigameOK != null)
		{
			minigameOK.enabled = false;
			tweenAlphaOK = minigameOK.GetComponent<UITweenAlpha>();
		}

		if (minigameFailed != null)
		{
			minigameFailed.enabled = false;
			tweenAlphaFailed = minigameFailed.GetComponent<UITweenAlpha>();
		}
	}

	public override void Start()
	{
		base.Start();

		pressed = false;
		activeStatus = false;
		performAnimation = false;
		// Cached for LateUpdate, so timingImage must be assigned.
		xform = timingImage.transform;
	}
	
	public void LateUpdate()
	{
		if (performAnimation)
		{
			elapsed += Time.deltaTime;
			if (elapsed < actualDuration)
			{
				float t = elapsed / actualDuration;
				if (t > 1.0f)
				{
					t = 1.0f;
				}
				
				actualValue = Mathf.Lerp(initialScale.x, targetScale.x, t);
				Color color = Color.Lerp(initialColor, finalColor, t);
				xform.localScale = new Vector3(actualValue, actualValue, actualValue);
				timingImage.color = color;
			}
			else
			{
				// With the default target of 0.46 this gives 0.36, below minimumValue, so an
				// expired button evaluates as a miss.
				actualValue = targetScale.x - 0.1f;
				performAnimation = false;

				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ButtonDidExpireNotification));
			}
		}
	}
	#endregion	
	
	#region Override virtual button methods
	public override void ButtonWasPressed()
	{
		// pressed stops a second press from publishing again, and activeStatus ignores presses
		// until the fade-in has finished. Stopping the animation freezes actualValue for Evaluate.
		if (!pressed && activeStatus)
		{
			performAnimation = false;
			
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ButtonWasPressedNotification));

			pressed = true;
		}
	}
	#endregion

	#region Public methods
	public void Evaluate()
	{
		if (activeStatus)
		{
			if (InsideValidZone)
			{
				minigameOK.enabled = true;
				tweenAlphaOK.from = 0.0f;
				tweenAlphaOK.to = 1.0f;
				tweenAlphaOK.ResetToBeginning();
				tweenAlphaOK.PlayForward();
			}
			else
			{
				minigameFailed.enabled = true;
				tweenAlphaFailed.from = 0.0f;
				tweenAlphaFailed.to = 1.0f;
				tweenAlphaFailed.ResetToBeginning();
				tweenAlphaFailed.PlayForward();
			}
		}
	}

	public void	Activate()
	{
		// activeStatus stays false here; TweenFadeAnimationDidFinished sets it when the fade-in
		// ends.
		if (!activeStatus)
		{
			timingImage.transform.localScale = initialScale;
			timingTweenAlpha.enabled = true;
			timingTweenAlpha.from = 0.0f;
			// Fades the ring in to initialColor's alpha, the color LateUpdate then starts from.
			timingTweenAlpha.to = initialColor.a;
			timingTweenAlpha.ResetToBeginning();
			timingTweenAlpha.PlayForward();
		}
	}
	
	public void	Deactivate()
	{
		if (activeStatus)
		{
			pressed = false;
			activeStatus = false;
			
			// Only the alpha is zeroed, so the ring stays invisible until the next fade-in.
			Color color = timingImage.color;
			color.a = 0.0f;
			timingImage.color = color;
			
			minigameOK.enabled = false;
			minigameFailed.enabled = false;
			
			Hide(true, 0.3f);
		}
	}
	#endregion
	
	#region Animation events
	/// <summary>
	/// Starts the timed phase by resetting elapsed, picking this round's duration and letting
	/// LateUpdate animate.
	/// </summary>
	public void TweenFadeAnimationDidFinished()
	{
		activeStatus = true;
        elapsed = 0.0f;
        float range = UnityEngine.Random.Range(durationVar.x, durationVar.y);
        actualDuration = duration + range;
        performAnimation = true;
	}
	
	public void FeedbackAnimationDidFinished()
	{
		// Invoke looks the method up by name, so renaming Deactivate would stop the button from
		// hiding, with no compile error.
		Invoke("Deactivate", 0.05f);
	}
	#endregion

	#region Overriden methods
	protected override string	PressedNotificationString()
	{
		return ButtonWasPressedNotification;
	}
	#endregion
}
