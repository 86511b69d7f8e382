/*
 * Shows a flying-phase overlay only while a tunnel is active. Awake hides the canvas and disables
 * the fade, and the phase begin and end notifications hide it again. A tunnel activation shows the
 * canvas, fades it in and, one second later, freezes gameplay through GameplayController. Fades in
 * both directions reuse one UITweenAlpha and swap its from and to values, so the most recent call
 * sets the direction.
 */
using UnityEngine;

/// <summary>
/// UIGamePhaseFlyingCoordinator
/// Manager the UI Coordinator for the Flying Phase. This class subscribe to the GamePhaseFlyingController Notification's.
/// </summary>

public class UIGamePhaseFlyingCoordinator : MonoBehaviour 
{
	private Canvas canvas;
	private UITweenAlpha tweenAlpha;

	public void Awake() 
	{
		SubscribeToNotifications();

		canvas = GetComponent<Canvas>();
		canvas.enabled = false;

		tweenAlpha = GetComponent<UITweenAlpha>();
		tweenAlpha.enabled = false;
	}

	private void SubscribeToNotifications()
	{
		NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;

		// Handlers are named by strings that must match the private methods below.
		notificationCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
		notificationCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidEndedNotification, this, "FlyingPhaseDidEndedEvent");
		notificationCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillEndNotification, this, "FlyingPhaseWillEndEvent");

        notificationCenter.AddSubscriber(GamePhaseFlyingController.FlyingGameplayWillOverNotification, this, "FlyingGameplayWillOverEvent");

        notificationCenter.AddSubscriber(TunnelController.TunnelActivatedNotification, this, "TunnelActivatedEvent");
	}

	# region Notifications Events

	private void FlyingPhaseDidEndedEvent(Notification notification)
	{
		canvas.enabled = false;
	}

	private void FlyingPhaseWillEndEvent(Notification notification)
	{
        // This only fades the overlay out; the canvas stays enabled until the did-end notification
        // hides it.
        lightOff();
	}

	private void FlyingPhaseDidBeganEvent(Notification notification)
	{
		canvas.enabled = false;
	}

	private void TunnelActivatedEvent(Notification notification)
	{
        canvas.enabled = true;

        lightOn();

		// Unity's Invoke calls the method by name after a one-second delay.
		Invoke("PauseExecutionCallback", 1f);		
	}

    private void FlyingGameplayWillOverEvent(Notification notification)
    {
        lightOff();
    }

    #endregion Notifications Events

    private void lightOn()
    {
        tweenAlpha.enabled = true;

        tweenAlpha.from = 0f;
        tweenAlpha.to = 1f;

        // Resetting first makes each fade start from its from value, even if an earlier fade is
        // still running.
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }

    private void lightOff()
    {
        tweenAlpha.enabled = true;

        tweenAlpha.from = 1f;
        tweenAlpha.to = 0f;

        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }

	private void PauseExecutionCallback()
	{
		GameplayController.SharedInstance.FreezeGame();
	}
}
