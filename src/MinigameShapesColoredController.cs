/*
 * Runs a round in which the player must press every button showing a reference shape.
 * CreateSequence picks that shape and a ColorConfig, then fills the slots with shape types, at
 * least one of them the reference. Activate tints reference shapes with the primary color and the
 * others with the secondary, spreads them over random free buttons and builds the instructions
 * from the color and shape names. Presses count referenceShapesCount down, any other shape fails
 * the round, and Deactivate hides the used buttons and unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ColorConfig
{
	/// <summary>
	/// The primary color tints target shapes and the secondary color all other shapes; the name
	/// fields are localization keys, and only primaryName is shown.
	/// </summary>
	public Color	primaryColor;
	public Color	secondaryColor;
	public string	primaryName;
	public string	secondaryName;
}

public class	MinigameShapesColoredController : MinigameController
{
	#region Editor variables
	[SerializeField]
	private MinigameShapesButton[]		buttons;
	/// <summary>
	/// Not marked SerializeField, so the editor cannot change the six slots per round.
	/// </summary>
	private int							sequenceLength = 6;
	[SerializeField]
	private ColorConfig[]				colorConfigurations;
	#endregion

	#region Instance variables
	private bool[]	buttonsStatus;
	private int[]	activatedIndexes;

	/// <summary>
	/// Kept as an int so it compares directly with validSequence entries and casts to
	/// MinigameShapesButton.Type.
	/// </summary>
	private int		referenceShapeType;
	/// <summary>
	/// How many slots hold the reference shape; the press handler counts it down to zero.
	/// </summary>
	private int		referenceShapesCount;
	private int		referenceColorConfigIndex;
	private int[]	validSequence;

	private string defaultInstructions;
	private Dictionary<MinigameShapesButton.Type, string> shapesNames;
	#endregion

	#region MinigameController methods
	public override void	Reset()
	{
		// Reset all buttons
		for (int index = 0; index < buttons.Length; index++)
		{
			if (buttons[index] != null)
			{
				buttons[index].Reset();
			}
		}
	}
	#endregion

	#region MonoBehaviour methods
	public override void Start()
	{
		base.Start();

		defaultInstructions = Localization.Get(InstructionText);

		// Maps each shape to its localized name for the instructions; Activate relies on Start
		// having built it.
		shapesNames = new Dictionary<MinigameShapesButton.Type, string>();
		shapesNames.Add(MinigameShapesButton.Type.Triangle, Localization.Get("minigame_triangles"));
		shapesNames.Add(MinigameShapesButton.Type.Square, Localization.Get("minigame_squares"));
		shapesNames.Add(MinigameShapesButton.Type.Circle, Localization.Get("minigame_circles"));
	}
	#endregion

	#region MinigameController methods
	public override void	Activate(MinigamesCoordinator minigamesCoordinator, UIMinigamesCoordinator uiMinigamesCoordinator, float duration)
	{
		base.Activate(minigamesCoordinator, uiMinigamesCoordinator, duration);

		CreateSequence();

		activatedIndexes = new int[sequenceLength];
		int buttonsLength = buttons.Length;
		buttonsStatus = new bool[buttonsLength];
		for (int index = 0; index < buttonsLength; index++)
		{
			buttonsStatus[index] = false;
		}

		Color referenceShapeColor = colorConfigurations[referenceColorConfigIndex].primaryColor;
		Color otherShapesColor = colorConfigurations[referenceColorConfigIndex].secondaryColor;
		string referenceColorName = Localization.Get(colorConfigurations[referenceColorConfigIndex].primaryName);
		int sequenceIndex = 0;
		int counter = sequenceLength;
		do
		{
			// Needs at least sequenceLength buttons, since only a free index advances the loop.
			int buttonIndex = Random.Range(0, buttonsLength);
			if (!buttonsStatus[buttonIndex])
			{
				int shapeType = validSequence[sequenceIndex];
				// Color follows shape alone: every reference-type slot gets the primary color and
				// every other slot the secondary.
				Color shapeConfigurationColor = (shapeType == referenceShapeType)? referenceShapeColor : otherShapesColor;
				MinigameShapesButton.Type shapeConfigurationType = (MinigameShapesButton.Type)validSequence[sequenceIndex];

				buttons[buttonIndex].ShapeColor = shapeConfigurationColor;
				buttons[buttonIndex].ShapeType = shapeConfigurationType;
				buttons[buttonIndex].Show(true, duration);
				
				buttonsStatus[buttonIndex] = true;
				activatedIndexes[sequenceIndex] = buttonIndex;
				sequenceIndex++;
				counter--;
			}
		}while (counter > 0);

		string shapeName = null;
		shapesNames.TryGetValue((MinigameShapesButton.Type)referenceShapeType, out shapeName);
		// Fills the format with the color name first and the shape name second.
		instructions = string.Format(defaultInstructions, new string[] { referenceColorName, shapeName});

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
				if (buttons[buttonIndex] != null)
				{
					buttons[buttonIndex].Hide(true, duration);
				}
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
		notifications.AddSubscriber(MinigameShapesButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
	}

	private void UnsubscribeToNotifications()
	{
		NotificationCenter notifications = NotificationCenter.DefaultCenter;
		notifications.RemoveSubscriber(MinigameShapesButton.ButtonWasPressedNotification, this, "ButtonWasPressedEvent");
	}
	#endregion

	#region Notification events
	private void	ButtonWasPressedEvent(Notification notification)
	{
		MinigameShapesButton button = (MinigameShapesButton)notification.Publisher;

		if (button != null)
		{
			MinigameShapesButton.Type shapeType = button.ShapeType;
			// A wrong shape fails at once, and each right one lowers the count; with three
			// targets, the third correct press publishes completion.
			if ((int)shapeType != referenceShapeType)
			{
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameFailedNotification));
			}
			else
			{
				referenceShapesCount--;
				if (referenceShapesCount <= 0)
				{
					NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, MinigameController.MinigameCompletedNotification));
				}
			}
		}
	}
	#endregion

	#region Internal methods
	private void	CreateSequence()
	{
		int shapesCount = (int)MinigameShapesButton.Type.Count;
		// Integer Range excludes the upper bound, giving 0, 1 or 2, which map to Triangle, Square
		// or Circle.
		referenceShapeType = Random.Range(0, shapesCount);
		referenceShapesCount = 0;
		int colorconfigCount = colorConfigurations.Length;
		// At least one configuration is needed, because Activate indexes colorConfigurations with
		// this directly.
		referenceColorConfigIndex = Random.Range(0, colorconfigCount);

		validSequence = new int[sequenceLength];
		int usedIndex = 0;

		// Fill up the sequence with the reference shape type
		for (int index = 0; index < validSequence.Length; index++)
		{
			// Range(0, 100) yields 0 to 99, half of them even, so each slot has an even chance of
			// becoming a target; other slots stay at -1 and are filled below.
			bool shouldBeReferencedShape = ((Random.Range(0, 100) & 1) == 0);
			validSequence[index] = -1;
			if (shouldBeReferencedShape)
			{
				validSequence[index] = referenceShapeType;
				referenceShapesCount++;
				usedIndex++;
			}
		}

		// Fill up the sequence with diferent shapes
		do
		{
			// Worked case: the flips mark slots 1 and 4, so the count and usedIndex are both 2.
			// Each pass then draws a type, skips draws of the reference and writes the first -1
			// slot, until slots 0, 2, 3 and 5 are filled and usedIndex reaches 6.
			int type = (referenceShapesCount == 0) ? referenceShapeType : Random.Range(0, shapesCount);
			// Skipping the reference type keeps the extra slots as other shapes. When no slot got
			// the reference, it is taken here, so the round always has a target.
			if (type == referenceShapeType && referenceShapesCount != 0)
			{
				continue;
			}

			// Each pass writes only the first empty slot. If every slot already holds the
			// reference, the do-while's single pass finds none and the loop exits.
			for (int index = 0; index < validSequence.Length; index++)
			{
				if (validSequence[index] == -1)
				{
					validSequence[index] = type;
					usedIndex++;

					if (validSequence[index] == referenceShapeType)
					{
						referenceShapesCount++;
					}
					break;
				}
			}
		}while (usedIndex < sequenceLength);
	
	}
	#endregion
}
