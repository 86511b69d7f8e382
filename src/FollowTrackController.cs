/*
 * Sets and clears an Animator's FollowTrack flag in answer to two configurable notifications and
 * reacts to named clips finishing. The begin notification sets the flag after delayOnBegin seconds
 * and the end notification clears it at once. AnimationFinished and RepairPrepareEnterBlackHole
 * are public entry points outside the subscriptions: the first publishes a finished notification
 * or requests the Flying phase depending on the clip name, the second publishes the black hole
 * notification.
 */
using UnityEngine;
using System.Collections;

public class FollowTrackController : MonoBehaviour
{
	public static readonly string FollowTrackAnimationDidFinishedNotification = "FollowTrackAnimationDidFinished";
	public static readonly string RepairPhaseenteringBlackHoleNotification = "RepairPhaseenteringBlackHole";

	public string beginEventName;
	public string endEventName;
	public float delayOnBegin = 0.0f;
	
	private Animator trackAnimator = null;
	
	public void Awake()
	{
		trackAnimator = GetComponent<Animator>();		
		SubscribeToNotifications();
	}
	
	public void Start()
	{
		
	}
	
	private void SubscribeToNotifications()
	{
		// A null or empty name leaves that side unsubscribed, so the component can react to begin
		// only, end only, or neither.
		if(beginEventName != null && beginEventName != string.Empty)
		{
			NotificationCenter.DefaultCenter.AddSubscriber(beginEventName, this, "PhaseWillBeginEvent");
		}
		
		if(endEventName != null && endEventName != string.Empty)
		{
			NotificationCenter.DefaultCenter.AddSubscriber(endEventName, this, "PhaseWillEndEvent");
		}
	}
	
	private void PhaseWillBeginEvent(Notification notification)
	{
		StartCoroutine(BeginThinking());
	}
	
	private void PhaseWillEndEvent(Notification notification)
	{
		if(trackAnimator != null)
		{
			trackAnimator.SetBool("FollowTrack", false);
		}
	}
	
	public void AnimationFinished(string clipName)
	{
		// Names are compared exactly; any other clip name does nothing.
		if(clipName == "CameraPhase1" || clipName == "CameraPhase3")
		{
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, FollowTrackAnimationDidFinishedNotification));
		}
		else
		if(clipName == "EnterBlackHole1" || clipName == "EnterBlackHole3")
		{
			GameplayController gameplayController = GameplayController.SharedInstance; 
			if(gameplayController != null)
			{
				// Entering the black hole requests the Flying phase and clears FollowTrack, as the
				// end notification does.
				gameplayController.RequestGamePhaseChange(GameplayController.GamePhases.Flying);
			}
			
			if(trackAnimator != null)
			{
				trackAnimator.SetBool("FollowTrack", false);
			}
		}
	}
	
	public void RepairPrepareEnterBlackHole()
	{
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, RepairPhaseenteringBlackHoleNotification));
	}
	
	/// <summary>
	/// Runs as a coroutine so the flag is set delayOnBegin seconds after the begin notification,
	/// not at once.
	/// </summary>
	private IEnumerator BeginThinking()
	{
		yield return new WaitForSeconds(delayOnBegin);
		
		if(trackAnimator != null)
		{
			trackAnimator.SetBool("FollowTrack", true);
		}
	}
}
