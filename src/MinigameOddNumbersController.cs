/*
 * Runs a round in which the player must press every odd number among random values. CreateSequence
 * draws distinct numbers and counts the odd ones, and Activate puts each on a random free button
 * and subscribes to number-button presses. Each odd press lowers oddNumbersCount and publishes
 * completion at zero, while any even press publishes failure. Deactivate hides the buttons listed
 * in activatedIndexes, clears the round's arrays and unsubscribes.
 */
using UnityEngine;

public class MinigameOddNumbersController : MinigameController
{
	#region Editor variables
	[SerializeField]
	private MinigameNumberButton[] buttons;
	[SerializeField]
	private int sequenceLength = 6;
	#endregion
	
	#region Instance variables
	/// <summary>
	/// One flag per entry of buttons, set once that button holds a number this round.
	/// </summary>
	private bool[] buttonsStatus;
	/// <summary>
	/// Maps each sequence slot to its button, so Deactivate hides only the buttons that were shown.
	/// </summary>
	private int[] activatedIndexes;
	
	private int[] validSequence;
	private int oddNumbersCount;

	private string defaultInstructions;
	#endregion
	
	#region MonoBehaviour methods
	public override void Start()
	{
		base.Start();
		// Localized once; Activate reuses this text every round.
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
		
		// Keeps drawing button indexes until sequenceLength distinct free ones are found, which
		// needs at least that many buttons.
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
		
		if (activatedIndexes != null)
		{
			for (int index = 0; index < activatedIndexes.Length; index++)
			{
				int buttonIndex = activatedIndexes[index];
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
			// Parity by the lowest bit: 42 is even and fails the round, while 37 counts toward
			// completion.
			bool isEven = ((number & 1) == 0);
			if (isEven)
			{
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameFailedNotification));
			}
			else
			{
				oddNumbersCount--;
				if (oddNumbersCount <= 0)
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
		oddNumbersCount = 0;
		validSequence = new int[sequenceLength];
		int sequenceIndex = 0;
		int counter = sequenceLength;
		do
		{
			// Integer Range excludes 100, giving 1 to 99; 0 is never drawn, so empty zero slots
			// never look like duplicates.
			int nextValue = UnityEngine.Random.Range(1, 100);
			
			bool found = false;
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
				if (isOdd)
				{
					oddNumbersCount++;
				}
				
				// counter drops only when a new value was stored, so duplicate draws are retried.
				counter--;
			}
		}while (counter > 0);
		
		// With no odd value drawn, one random slot is lowered by one to make it odd: 42 becomes
		// 41, and 2 becomes 1.
		if (oddNumbersCount == 0)
		{
			int index = UnityEngine.Random.Range(0, sequenceLength);
			validSequence[index] = validSequence[index] - 1;
			if (validSequence[index] < 1)
			{
				validSequence[index] = 1;
			}
			
			if (validSequence[index] > 99)
			{
				validSequence[index] = 99;
			}
		}
	}
	#endregion
}
