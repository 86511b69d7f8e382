/*
 * Starts its particle systems when PathController reports a controlled spline created, and stops
 * them when the spline is destroyed or when flying gameplay is about to end. It subscribes in
 * Awake and skips null entries in the inspector array.
 */
using UnityEngine;

public class WorhmHoleEffectController : MonoBehaviour
{
	[SerializeField]
	ParticleSystem[] controlledSystems;
	
	#region Unity Enginre LifeCycle
	public void Awake()
	{
		this.SubscribeToNotifications();
	}
	#endregion

	#region Notifications
	void SubscribeToNotifications()
	{
		var dispatcher = NotificationCenter.DefaultCenter;
		
		dispatcher.AddSubscriber(PathController.ControlledSplineHasBeenCreatedNotification, this, "ControlledSplineHasBeenCreatedEvent");
		dispatcher.AddSubscriber(PathController.ControlledSplineHasBeenDestroyedNotification, this, "ControlledSplineHasBeenDestroyedEvent");
		dispatcher.AddSubscriber(GamePhaseFlyingController.FlyingGameplayWillOverNotification, this, "FlyingGameplayWillOverEvent");
	}
	
	void ControlledSplineHasBeenCreatedEvent(Notification notification)
	{
		foreach (var s in controlledSystems)
		{
			if (s != null)
				s.Play();
		}
	}
	
	void ControlledSplineHasBeenDestroyedEvent(Notification notification)
	{
		stopParticles(true);
	}
	
	void FlyingGameplayWillOverEvent(Notification notification)
	{
		stopParticles(false);
	}
	
	/// <summary>
	/// Spline destruction also clears live particles at once; the gameplay-over case only stops
	/// emission, so existing particles play out.
	/// </summary>
	private void stopParticles(bool clean)
	{
		foreach (var s in controlledSystems)
		{
			if (s != null)
			{
				s.Stop();
				
				if(clean)
					s.Clear();
			}
		}
	}
	#endregion
}
