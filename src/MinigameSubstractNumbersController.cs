using UnityEngine;

/// <summary>
/// Round where the player must tap the result of the subtraction shown in the instructions; any
/// other number fails it.
/// </summary>
public class MinigameSubstractNumbersController : MinigameController
{
	[SerializeField]
	private MinigameNumberButton[] buttons;
	
	private int sequenceLength = 6;
	
	private bool[] buttonsStatus;
	private int[] activatedIndexes;
	private int[] validSequence;
	private int leftValue;
	private int rightValue;
	private int resultValue;
	private string defaultInstructions;
	
	public override void Start ()
	{
		// Do the base stuff
		base.Start ();
		
		// Store the current instrucctions text
		defaultInstructions = InstructionText;
	}
	
	public override void Reset ()
	{
		// Hide every button
		for (int index = 0; index < buttons.Length; index++)
		{
			if (buttons[index] != null)
			{
				buttons[index].Reset();
			}
		}
	}
	
	public override void Activate (MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
	{
		// Do the base stuff
		base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);
		
		// Create the operation
		CreateOperation();
		
		// Show the result and the distractors on random free buttons (needs buttons.Length >= sequenceLength)
		activatedIndexes = new int[ sequenceLength ];
		buttonsStatus = new bool[ buttons.Length ];
		int sequenceIndex = 0;
		do
		{
			int buttonIndex = Random.Range(0, buttons.Length);
			if (!buttonsStatus[buttonIndex])
			{
				buttons[buttonIndex].NumberValue = validSequence[sequenceIndex];
				buttons[buttonIndex].Show(true, duration);
				
				buttonsStatus[buttonIndex] = true;
				activatedIndexes[sequenceIndex] = buttonIndex;
				sequenceIndex++;
			}
		} while (sequenceIndex < sequenceLength);
		
		// The instructions hold the operation's format, e.g. "Tap the result: {0} - {1} = ?"
		instructions = string.Format(Localization.Get(defaultInstructions), leftValue, rightValue);
		
		// Subscribe to notifications
		SubscribeToNotifications();
	}
	
	public override void Deactivate (float duration)
	{
		// Do the base stuff
		base.Deactivate(duration);
		
		// Hide the shown buttons (none when Deactivate runs before any Activate, or runs twice)
		if (activatedIndexes != null)
		{
			for (int index = 0; index < activatedIndexes.Length; index++)
			{
				buttons[activatedIndexes[index]].Hide(true, duration);
			}
		}
		
		activatedIndexes = null;
		buttonsStatus = null;
		validSequence = null;
		
		// Unsubscribe to notifications
		UnsubscribeToNotifications();
	}
	
	void SubscribeToNotifications ()
	{
		NotificationCenter.DefaultCenter.AddSubscriber(MinigameNumberButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
	}
	
	void UnsubscribeToNotifications ()
	{
		NotificationCenter.DefaultCenter.RemoveSubscriber(MinigameNumberButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
	}
	
	void ButtonWasPressedEvent (Notification notification)
	{
		MinigameNumberButton button = (MinigameNumberButton)notification.Publisher;
		
		if (button != null)
		{
			// Only the button holding the result completes; any other fails
			string notificationName = (button.NumberValue == resultValue) ? MinigameCompletedNotification : MinigameFailedNotification;
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, notificationName));
		}
	}
	
	/// <summary>
	/// Builds a subtraction with a non-negative result, e.g. 37 and 52 give 52 - 37 = 15, then pads
	/// with five distinct distractors from 1..99.
	/// </summary>
	void CreateOperation ()
	{
		// Pick the numbers
		int a = Random.Range( 1, 100 );
		int b = Random.Range( 1, 100 );
		
		// Create the operation
		leftValue = b;
		rightValue = a;
		// Swapping keeps the larger value on the left so the result is never below zero; equal
		// values yield 0.
		if (a > b)
		{
			leftValue = a;
			rightValue = b;
		}
		// Compute the result
		resultValue = (leftValue - rightValue);
		
		// Create a valid sequence
		validSequence = new int[ sequenceLength ];
		int validSequenceCount = 0;
		int sequenceIndex = sequenceLength;
		
		// Add the resolution
		validSequence[validSequenceCount++] = resultValue;
		sequenceIndex--;
		
		// Add the rest of the numbers
		do
		{ 
			// Get a random number
			int nextValue = Random.Range(1, 100);
			
			// Determine if the value exists in the sequence
			bool exists = false;
			// Unfilled slots hold 0 and 0 is never drawn, so the scan over the whole array only
			// matches real entries.
			for (int i = 0; i < validSequence.Length; i++)
			{
				// Check
				if (validSequence[i] == nextValue)
				{
					exists = true;
					break;
				}
			}
			
			// If the number is unique, use it
			if (!exists)
			{
				validSequence[validSequenceCount] = nextValue;
				validSequenceCount++;
				sequenceIndex--;
			}
			
		} while (sequenceIndex > 0);
	}
}
