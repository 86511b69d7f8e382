/*
 * Plays the configured particle systems, skipping null entries, each time the follow-track
 * animation reports it has finished.
 */
using UnityEngine;

public class GamePhaseSetupCamera : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem[] controlledSystems = null;

	#region mono overrides
	public void Awake()
	{
		SubscribeToNotifications();
	}
	#endregion

	public void WarpAnimationDidFinished()
	{
	}

	#region subscriptions
	void SubscribeToNotifications()
	{
		NotificationCenter.DefaultCenter.AddSubscriber(FollowTrackController.FollowTrackAnimationDidFinishedNotification, this, "FollowTrackAnimationDidFinishedEvent");
	}

	public void FollowTrackAnimationDidFinishedEvent(Notification notification)
	{
		foreach(ParticleSystem ps in controlledSystems)
		{
			if (ps != null)
				ps.Play();
		}
	
	}
	#endregion
}
