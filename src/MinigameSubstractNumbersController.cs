using UnityEngine;

/// <summary>
/// Unfinished minigame: Activate only runs the base setup and CreateOperation is never called here.
/// </summary>
public class MinigameSubstractNumbersController : MinigameController
{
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
	
	public override void Activate (MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
	{
		// Do the base stuff
		base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);
	}
	
	public override void Deactivate (float duration)
	{
		// Do the base stuff
		base.Deactivate(duration);
	}
	
	void SubscribeToNotifications ()
	{
	}
	
	void UnsubscribeToNotifications ()
	{
	}
	
	void ButtonWasPressedEvent (Notification notification)
	{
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
			int n = Random.Range(1, 100);
			
			// Determine if the value exists in the sequence
			bool exists = false;
			// Unfilled slots hold 0 and 0 is never drawn, so the scan over the whole array only
			// matches real entries.
			for (int i = 0; i < validSequence.Length; i++)
			{
				// Check
				if (validSequence[i] == n)
				{
					exists = true;
					break;
				}
			}
			
			// If the number is unique, use it
			if (!exists)
			{
				validSequence[validSequenceCount] = n;
				validSequenceCount++;
				sequenceIndex--;
			}
			
		} while (sequenceIndex > 0);
	}
}
