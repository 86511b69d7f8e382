/*
 * Runs a round in which the player must press every even number among a set of random values.
 * Activate has CreateSequence draw distinct numbers and count the even ones, then puts each number
 * on a random free button and subscribes to number-button presses. Press handling counts
 * evenNumbersCount down, failing on any odd press and completing at zero. Deactivate hides the
 * buttons recorded in activatedIndexes, clears the round's arrays and unsubscribes, so the next
 * Activate starts fresh.
 */
using UnityEngine;

public class MinigameEvenNumbersController : MinigameController
{
	#region Editor variables
	[SerializeField]
	private MinigameNumberButton[] buttons;
	[SerializeField]
	private int sequenceLength = 6;
	#endregion

	#region Instance variables
	/// <summary>
	/// Marks which buttons already hold a number this round; it is sized by buttons, not by the
	/// sequence.
	/// </summary>
	private bool[] buttonsStatus;
	/// <summary>
	/// activatedIndexes[i] is the button showing validSequence[i], which lets Deactivate hide
	/// exactly the buttons in use.
	/// </summary>
	private int[] activatedIndexes;

	private int[] validSequence;
	private int evenNumbersCount;

	private string defaultInstructions;
	#endregion


	#region MonoBehaviour methods
	public override void Start()
	{
		base.Start();
		// The instruction key is localized once here; Activate copies the text into instructions
		// each round.
		defaultInstructions = Localization.Get(InstructionText);
	}
	#endregion

	#region MinigameController methods
	public override void	Reset()
	{
		for (int index = 0; index < buttons.Length; index++)
		{
			if (buttons[index] != null)
			{
				buttons[index].Reset();
			}
		}
	}

	public override void	Activate(MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
	{
		base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);

		CreateSequence();

		activatedIndexes = new int[sequenceLength];
		int buttonsLength = buttons.Length;
		buttonsStatus = new bool[buttonsLength];
		for (int index = 0; index < buttonsStatus.Length; index++)
		{
			buttonsStatus[index] = false;
		}

		// Draws random button indexes until sequenceLength free ones are found, retrying taken
		// ones, so buttons must hold at least sequenceLength entries or the loop cannot end.
		int sequenceIndex = 0;
		int counter = sequenceLength;
		do
		{
			int buttonIndex = UnityEngine.Random.Range(0, buttonsLength);
			if (!buttonsStatus[buttonIndex])
			{
				buttons[buttonIndex].NumberValue = validSequence[sequenceIndex];
				buttons[buttonIndex].Show(true, duration);
				
				buttonsStatus[buttonIndex] = true;
				activatedIndexes[sequenceIndex] = buttonIndex;
				sequenceIndex++;
				counter--;
			}
		}while (counter > 0);

		instructions = defaultInstructions;

		// Subscribe to notifications
		SubscribeToNotifications();
	}

	public override void Deactivate(float duration)
	{
		base.Deactivate(duration);

		// Skipped when Deactivate runs before any Activate has built a round.
		if (activatedIndexes != null)
		{
			for (int index = 0; index < activatedIndexes.Length; index++)
			{
				int buttonIndex =  activatedIndexes[index];
				buttons[buttonIndex].Hide(true, duration);
			}
		}

		activatedIndexes = null;
		buttonsStatus = null;
		validSequence = null;

		// Unsubscribe to notifications
		UnsubscribeToNotifications();
	}
	#endregion

	#region Notification methods
	private void SubscribeToNotifications()
	{
		NotificationCenter notifications = NotificationCenter.DefaultCenter;
		notifications.AddSubscriber(MinigameNumberButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
	}

	private void UnsubscribeToNotifications()
	{
		NotificationCenter notifications = NotificationCenter.DefaultCenter;
		notifications.RemoveSubscriber(MinigameNumberButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
	}
	#endregion

	#region Notification events
	private void ButtonWasPressedEvent(Notification notification)
	{
		 MinigameNumberButton button = (MinigameNumberButton)notification.Publisher;

		if (button != null)
		{
			int number = button.NumberValue;
			// The lowest bit gives parity: 37 & 1 is 1, so pressing 37 fails the round, while 42 &
			// 1 is 0 and counts toward completion.
			bool isOdd = ((number & 1) != 0);
			if (isOdd)
			{
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameFailedNotification));
			}
			else
			{
				evenNumbersCount--;
				if (evenNumbersCount <= 0)
				{
					NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameCompletedNotification));
				}
			}
		}
	}
	#endregion

	#region Internal methods
	private void CreateSequence()
	{
		evenNumbersCount = 0;
		validSequence = new int[sequenceLength];
		int sequenceIndex = 0;
		int counter = 0;
		do
		{
			// Unity's integer Range excludes its upper bound, so values fall in 1 to 99; since 0
			// is never drawn, unfilled zero slots never match the scan below.
			int nextValue = UnityEngine.Random.Range(1, 100);

			bool found = false;
			// Scans the whole array for a repeat; a repeated draw leaves counter unchanged, so the
			// loop draws again.
			for (int index = 0; index < validSequence.Length; index++)
			{
				if (validSequence[index] == nextValue)
				{
					found = true;
					break;
				}
			}

			if (!found)
			{
				// Add it to the sequence
				validSequence[sequenceIndex] = nextValue;
				sequenceIndex++;

				// Check if it's odd
				bool isOdd = ((nextValue & 1) != 0);
				if (!isOdd)
				{
					evenNumbersCount++;
				}

				counter++;
			}
		}while (counter < sequenceLength);

		// With no even value drawn, one random slot is lowered by one to make it even: 37 becomes
		// 36, and 1 becomes 0, which the clamp lifts to 2.
		if (evenNumbersCount == 0)
		{
			int index = UnityEngine.Random.Range(0, sequenceLength);
			validSequence[index] = validSequence[index] - 1;
			if (validSequence[index] < 2)
			{
				validSequence[index] = 2;
			}
			
			if (validSequence[index] > 98)
			{
				validSequence[index] = 98;
			}
		}
	}
	#endregion
}
