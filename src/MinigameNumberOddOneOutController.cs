/*
 * Runs a round in which exactly one number differs in parity from all the others, and the player
 * must press it. CreateSequence draws a reference number into slot 0 and fills the rest with
 * distinct numbers of the opposite parity. Activate spreads them over random free buttons and
 * subscribes to presses. Pressing the reference value publishes completion and any other value
 * publishes failure. Deactivate hides the used buttons, clears the arrays and unsubscribes.
 */
using UnityEngine;

public class MinigameNumberOddOneOutController : MinigameController
{
	#region Editor variables
	[SerializeField]
	private MinigameNumberButton[] buttons;
	[SerializeField]
	private int sequenceLength = 6;
	#endregion
	
	#region Instance variables
	private bool[] buttonsStatus;
	private int[] activatedIndexes;
	
	private int[] validSequence;
	/// <summary>
	/// The only value whose parity no other entry shares; pressing it completes the round.
	/// </summary>
	private int referenceNumber;

	private string defaultInstructions;
	#endregion
	
	
	#region MonoBehaviour methods
	public override void Start()
	{
		base.Start();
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
		
		// As in the other number games, this needs at least sequenceLength buttons, since it
		// advances only on a free index.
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
			// Compares values rather than buttons, so the result depends on CreateSequence keeping
			// the reference value unique.
			if (number != referenceNumber)
			{
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameFailedNotification));
			}
			else
			{
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameCompletedNotification));
			}
		}
	}
	#endregion
	
	#region Internal methods
	private void CreateSequence()
	{
		referenceNumber = UnityEngine.Random.Range(1, 100);
		bool referenceIsOdd = ((referenceNumber & 1) != 0);

		validSequence = new int[sequenceLength];
		int sequenceIndex = 0;
		int counter = sequenceLength;
		// The reference always sits at index 0 of the sequence, but Activate places it on a random
		// button.
		validSequence[sequenceIndex] = referenceNumber;
		sequenceIndex++;
		counter--;

		do
		{
			int nextValue = UnityEngine.Random.Range(1, 100);
			bool numberIsOdd = ((nextValue & 1) != 0);
			// XOR is false when both parities match, and then the draw is lowered by one to flip
			// its parity. With an odd reference of 37, a draw of 15 becomes 14; a draw of 1
			// becomes 0 and is replaced by the even 98.
			if (!(referenceIsOdd ^ numberIsOdd))
			{
				nextValue--;
				if (nextValue <= 0)
				{
					nextValue = 98;
				}
			}

			// Rejects repeats, including the reference itself; unfilled zero slots never match
			// because adjusted values stay above zero.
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

				counter--;
			}
		}while (counter > 0);
	}
	#endregion
}
