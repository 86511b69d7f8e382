/*
 * Runs the quick-time-event minigame, in which one button is moved and shown again and again.
 * Activate records the buttons' starting positions once, places the button at a random offset and
 * subscribes to four button notifications. On appearing, the button is told to start its timer. A
 * hit publishes completion, while a miss or an expiry publishes failure, and the button then shows
 * feedback and hides. Each disappearance places and shows the button again, so rounds repeat until
 * Deactivate unsubscribes.
 */
using UnityEngine;

public class MinigameQTEController : MinigameController
{
	#region Editor variables
	[SerializeField]
	private MinigameQTEButton[] buttons;
	[SerializeField]
	private Vector2 minimumDisplacement = new Vector2(-100.0f, -100.0f);
	[SerializeField]
	private Vector2 maximumDisplacement = new Vector2(100.0f, 100.0f);
	#endregion

	#region Instance variables
	private Vector3[] buttonsInitialPosition;
	#endregion

	#region MonoBehaviour methods
	public override void Start()
	{
		base.Start();
	}
	#endregion
	
	#region MinigameController methods
	public override void	Activate(MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
	{
		base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);

		// Store the initial position of the buttons, before any round displaces them
		int quantity = buttons.Length;
		// Filled only on the first activation, so later rounds are offset from the original spots
		// instead of drifting from wherever the last round left the button.
		if (buttonsInitialPosition == null)
		{
			buttonsInitialPosition = new Vector3[quantity];
			for (int index = 0; index < quantity; index++)
			{
				buttonsInitialPosition[index] = buttons[index].transform.position;
			}
		}

		// Activate first animation
		ActivateRandomButton();

		instructions = Localization.Get("minigame_setup");

		// Subscribe to notifications
		SubscribeToNotifications();
	}
	
	public override void Deactivate(float duration)
	{
		base.Deactivate(duration);
		
		// Unsubscribe to notifications
		UnsubscribeToNotifications();
	}
	#endregion

	#region Notification methods
	private void	SubscribeToNotifications()
	{
		NotificationCenter notifications = NotificationCenter.DefaultCenter;
		notifications.AddSubscriber(MinigameQTEButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
		notifications.AddSubscriber(MinigameButton.ButtonDidAppearNotification, this, "ButtonDidAppearEvent");
		notifications.AddSubscriber(MinigameButton.ButtonDidDisappearNotification, this, "ButtonDidDisappearEvent");
		notifications.AddSubscriber(MinigameQTEButton.ButtonDidExpireNotification, this, "ButtonDidExpireEvent");
	}

	private void	UnsubscribeToNotifications()
	{
		NotificationCenter notifications = NotificationCenter.DefaultCenter;
		notifications.RemoveSubscriber(MinigameQTEButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
		notifications.RemoveSubscriber(MinigameButton.ButtonDidAppearNotification, this, "ButtonDidAppearEvent");
		notifications.RemoveSubscriber(MinigameButton.ButtonDidDisappearNotification, this, "ButtonDidDisappearEvent");
		notifications.RemoveSubscriber(MinigameQTEButton.ButtonDidExpireNotification, this, "ButtonDidExpireEvent");
	}
	#endregion

	#region Notification events
	private void	ButtonWasPressedEvent(Notification notification)
	{
		MinigameQTEButton button = (MinigameQTEButton)notification.Publisher;
		
		if (button != null)
		{
			// The result is published before Evaluate starts the feedback animation.
			string notificationName = (button.InsideValidZone == true)? MinigameController.MinigameCompletedNotification : MinigameController.MinigameFailedNotification;
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, notificationName));
			button.Evaluate();
		}
	}

	public void	ButtonDidAppearEvent(Notification notification)
	{
		MinigameQTEButton button = (MinigameQTEButton)notification.Publisher;
		if (button != null)
		{
			// Starts the ring's fade-in; the timed shrink begins only when that fade ends.
			button.Activate();
		}
	}

	public void	ButtonDidDisappearEvent(Notification notification)
	{
		MinigameQTEButton button = (MinigameQTEButton)notification.Publisher;
		if (button != null)
		{
			// Chains the rounds: the button hides after its feedback, and the hide brings it back
			// at a new spot.
			ActivateRandomButton();
		}
	}

	public void ButtonDidExpireEvent(Notification notificaiton)
	{
		MinigameQTEButton button = (MinigameQTEButton)notificaiton.Publisher;
		if (button != null)
		{
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameFailedNotification));
			button.Evaluate();
		}
	}
	#endregion

	#region Internal methods
	private void	ActivateRandomButton()
	{
		// Only the button at index 0 is used, so buttons needs at least one entry.
		int buttonIndex = 0;
		// Offsets are drawn per axis within the displacement bounds; with the defaults, a draw of
		// 30 and -70 moves a button from (200, 300, 0) to (230, 230, 0) and keeps z.
		float x = UnityEngine.Random.Range(minimumDisplacement.x, maximumDisplacement.x);
		float y = UnityEngine.Random.Range(minimumDisplacement.y, maximumDisplacement.y);
		Vector3 initialPosition = buttonsInitialPosition[buttonIndex];
		Vector3 finalPosition = new Vector3(x + initialPosition.x, y + initialPosition.y, initialPosition.z);
		buttons[buttonIndex].transform.position = finalPosition;
		buttons[buttonIndex].Show(true, 0.3f);
	}
	#endregion
}
