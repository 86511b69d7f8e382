using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a shuffled set of shapes and completes once every shape of the randomly chosen reference
/// type has been pressed; any other shape fails at once.
/// </summary>
public class MinigameShapesController : MinigameController
{
	[SerializeField]
	private MinigameShapesButton[] buttons;
	[SerializeField]
	private Color buttonColor;
	
	/// <summary>
	/// Must not exceed the number of buttons, or the placement loop in Activate can never find a
	/// free button and spins forever.
	/// </summary>
	private int sequenceLength = 6;
	
	private bool[] buttonsStatus;
	private int[] activatedIndexes;
	private int[] validSequence;
	private int referenceShapeType;
	private int referenceShapesCount;
	private string defaultInstructions;
	private Dictionary<MinigameShapesButton.Type, string> shapesNames;
	
	public override void Start ()
	{
		// Do the base stuff
		base.Start ();
		
		// Store the current instrucctions text
		defaultInstructions = Localization.Get(InstructionText);
		
		// Create the dictionary
		shapesNames = new Dictionary<MinigameShapesButton.Type, string> ();
		// Keys follow the Type enum order, since CreateSequence picks shapes as ints 0..2 and
		// casts them back to Type.
		shapesNames.Add(MinigameShapesButton.Type.Triangle, Localization.Get("minigame_triangles"));
		shapesNames.Add(MinigameShapesButton.Type.Square, Localization.Get("minigame_squares"));
		shapesNames.Add(MinigameShapesButton.Type.Circle, Localization.Get("minigame_circles"));
	}
	
	public override void Reset ()
	{
		// Reset  the buttons
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] != null)
			{
				buttons[i].Reset();
			}
		}
	}
	
	public override void Activate (MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
	{
		// Do the base stuff
		base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);
		
		// Create the distribution order
		CreateSequence();
		
		// Create the array to know the positions of the activated indexes
		activatedIndexes = new int[ sequenceLength ];
		
		// Create the status flags
		int elementsCount = buttons.Length;
		buttonsStatus = new bool[ elementsCount ];
		
		// Fill with false
		for (int i = 0; i < elementsCount; i++)
		{
			buttonsStatus[i] = false;
		}
		
		// Sequencial index
		int activatedIndex = 0;
		// Counts down the buttons still to place; each free pick consumes one entry of
		// validSequence in order.
		int sequenceIndex = sequenceLength;
		
		//Activate the buttons
		do
		{
			// Get a random index
			int btnIndex = Random.Range(0, elementsCount);
			
			// If not used, use it
			if ( !buttonsStatus[ btnIndex ] )
			{
				// Configure the button
				buttons[btnIndex].ShapeColor = buttonColor;
				buttons[btnIndex].ShapeType = (MinigameShapesButton.Type)validSequence[activatedIndex];
				buttons[btnIndex].Show(true, duration);
				
				// Mark as used
				buttonsStatus[btnIndex] = true;
				activatedIndexes[activatedIndex] = btnIndex;
				
				// Next
				activatedIndex++;
				sequenceIndex--;
			}
			
		} while (sequenceIndex > 0);
		
		// Configure the instructions
		string shapeName;
		shapesNames.TryGetValue( (MinigameShapesButton.Type)referenceShapeType, out shapeName );
		// The localized instruction text is expected to hold a {0} slot for the shape name.
		instructions = string.Format( defaultInstructions, shapeName );
		
		// Subscribe to notifications
		SubscribeToNotifications();
	}
	
	public override void Deactivate (float duration)
	{
		// Do the base stuff
		base.Deactivate(duration);
		
		// Hide all the elements
		if ( activatedIndexes != null )
		{
			for (int i = 0; i < activatedIndexes.Length; i++)
			{
				int btnIndex = activatedIndexes[i];
				// activatedIndexes always holds indexes into buttons, filled by Activate, so no
				// bounds check is done here.
				if (buttons[btnIndex] != null)
				{
					buttons[btnIndex].Hide(true, duration);
				}
			}
		}
		
		// Clean
		activatedIndexes = null;
		buttonsStatus = null;
		validSequence = null;
		
		// Un subscribe to notitications
		UnsubscribeToNotifications();
	}
	
	void SubscribeToNotifications ()
	{
		NotificationCenter nc = NotificationCenter.DefaultCenter;
		nc.AddSubscriber(MinigameShapesButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent" );
	}
	
	void UnsubscribeToNotifications ()
	{
		NotificationCenter nc = NotificationCenter.DefaultCenter;
		nc.RemoveSubscriber(MinigameShapesButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent" );
	}
	
	/// <summary>
	/// The publisher is cast directly, so only MinigameShapesButton instances may post this
	/// notification.
	/// </summary>
	void ButtonWasPressedEvent (Notification notification)
	{
		// Get the pressed button
		MinigameShapesButton button = (MinigameShapesButton)notification.Publisher;
		if (button != null)
		{
			// Get the button shape type
			MinigameShapesButton.Type pressedShape = button.ShapeType;
			
			// Determine if this is the good shape
			if ((int)pressedShape != referenceShapeType)
			{
				// We failed
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameFailedNotification));
			}
			else
			{
				// A valid answer
				referenceShapesCount--;
				
				// Determine if the minigame is complete
				if (referenceShapesCount <= 0)
				{
					// We finished
					NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameCompletedNotification));
				}
			}
		}
	}
	
	/// <summary>
	/// Builds validSequence so at least one entry is the reference shape, e.g. with reference 1:
	/// [1,-1,1,-1,-1,1] can become [1,0,1,2,0,1], since other slots get only non-reference shapes
	/// once one reference exists.
	/// </summary>
	void CreateSequence()
	{
		// How many types of shape are available
		int shapesCount = (int)MinigameShapesButton.Type.Count;
		
		// Pick a random reference shape
		referenceShapeType = Random.Range(0, shapesCount);
		
		// Reset the reference shapes counter
		referenceShapesCount = 0;
		
		// Create a valid sequence
		validSequence = new int[sequenceLength];
		int validSequenceCount = 0;
		// First pass, place some reference shapes
		for (int i = 0; i < validSequence.Length; i++)
		{
			// 50/50 to determine if this will be a reference shape or not
			bool makeShape = (Random.Range(0, 100) & 1) == 0;
			
			// Mark this position as invalid
			validSequence[i] = -1;
			
			// Determine which kind of shape will be in this position
			if (makeShape)
			{
				// A reference shape
				validSequence[i] = referenceShapeType;
				
				// Increment the counter
				referenceShapesCount++;
				
				// This is a valid sequence position
				validSequenceCount++;
			}
		}
		
		// Second pass, fill the remaining positions with valid random shapes
		do
		{
			// Get a random shape, the reference one while none is placed
			int randomShapeType = (referenceShapesCount == 0) ? referenceShapeType : Random.Range(0, shapesCount);
			
			// If the random shape is the reference shape and there are already reference shapes, skip it
			if (randomShapeType == referenceShapeType && referenceShapesCount != 0)
			{
				// In a do-while, continue jumps to the loop condition, so a rejected shape just
				// draws again.
				continue;
			}
			
			// Set the next shape
			for (int i = 0; i < validSequence.Length; i++)
			{
				// Determine if this position is empty
				if (validSequence[i] == -1)
				{
					// Positino is valid, set the shape type
					validSequence[i] = randomShapeType;
					
					// This is a valid sequence position
					validSequenceCount++;
					
					// Is it the reference shape increment the counter
					if (validSequence[i] == referenceShapeType)
					{
						referenceShapesCount++;
					}
					
					// Finish stop searching positions for the current shape
					break;
				}
			}
			
		} while (validSequenceCount < sequenceLength);
	}
}
