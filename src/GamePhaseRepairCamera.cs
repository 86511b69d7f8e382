/*
 * Adds a radial blur when the repair phase enters the black hole. The blur is disabled and zeroed
 * on Awake and at both the start and end of the repair phase. The entering notification, when uber
 * effects are allowed, runs RunScreenEffect, which enables the blur at zero, waits delay seconds,
 * then ramps amount from 0 to the configured amount over duration.
 */
using UnityEngine;
using System.Collections;

public class GamePhaseRepairCamera : MonoBehaviour 
{
	#region members
	[SerializeField] private float     duration = 1.0f;
	[SerializeField] private float     amount = 0.2f;
	[SerializeField] private float     delay = 1.5f;

	private CC_RadialBlur				   radialBlur = null;
	#endregion
	
	#region mono overrides
	public void Awake()
	{
		SubscribeToNotifications();

		radialBlur = GetComponent<CC_RadialBlur>();
		ResetEffect();
	}
	#endregion

	#region subscriptions
	void SubscribeToNotifications()
	{
		NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;
		notificationCenter.AddSubscriber (FollowTrackController.RepairPhaseenteringBlackHoleNotification, this, "RepairPhaseenteringBlackHoleEvent");
		notificationCenter.AddSubscriber (GamePhaseRepairController.RepairPhaseWillBeginNotification, this, "RepairPhaseWillBeginEvent");
		notificationCenter.AddSubscriber (GamePhaseRepairController.RepairPhaseDidEndedNotification, this, "RepairPhaseDidEndedEvent");
	}
	
	void RepairPhaseenteringBlackHoleEvent(Notification notification)
	{
		bool canUseUberEffects = AppManager.DefaultManager.CanUseUberEffects();
		if (radialBlur != null && canUseUberEffects)
			StartCoroutine("RunScreenEffect");
	}

	void RepairPhaseWillBeginEvent(Notification notification)
	{
		ResetEffect();
	}
	
	void RepairPhaseDidEndedEvent(Notification notification)
	{
		ResetEffect();
	}
	#endregion

	#region helpers
	void ResetEffect()
	{
		if (radialBlur != null)
		{
			radialBlur.amount = 0.0f;
			radialBlur.enabled = false;
		}
	}

	/// <summary>
	/// With defaults: nothing visible for 1.5 s, then 0.1 halfway through the ramp and 0.2 at its
	/// end, where the blur stays until ResetEffect.
	/// </summary>
	IEnumerator RunScreenEffect()
	{
		radialBlur.enabled = true;
		radialBlur.amount = 0f;

		yield return new WaitForSeconds(delay);

		float elapsed = 0f;
		
		while(elapsed < duration)
		{
			elapsed += Time.deltaTime;
			float percentComplete = elapsed / duration;
			float value = Mathf.Lerp(0.0f, amount, percentComplete);
			
			radialBlur.amount = value;
			yield return null;
		}
	}
	#endregion
}
