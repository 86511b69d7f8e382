/*
 * A minigame button that shows one of three shapes in a tint. The controller sets ShapeColor
 * before ShapeType, because only the type setter redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigameShapesButton : MinigameButton
{
	public enum Type
	{
		Unknown	= -1,
		Triangle	= 0,
		Square		= 1,
		Circle		= 2,
		/// <summary>
		/// The number of real shapes, used as the exclusive upper bound when a type is drawn.
		/// </summary>
		Count		= 3
	}

	#region Editor variables
	[SerializeField]
	private Image				buttonImage;
	[SerializeField]
	private Image				buttonIcon;
	[SerializeField]
	private Sprite[]			shapesSprites;
	#endregion

	#region Notification names
	public static readonly string ButtonWasPressedNotification	= "MinigameShapeButtonWasPressed";
	#endregion

	#region Instance variables
	private Color	shapeColor;
	private Type	shapeType;
	#endregion

	#region Properties
	public Color	ShapeColor
	{
		set
		{
			shapeColor = value;
		}
		get
		{
			return shapeColor;
		}
	}
	
	public Type		ShapeType
	{
		set
		{
			shapeType = value;
			UpdateView();
		}
		get
		{
			return shapeType;
		}
	}
	#endregion

	#region MonoBehaviour methods
	public override void Start()
	{
		base.Start();
		Reset();
	}
	#endregion

	#region Internal methods
	private void	UpdateView()
	{
		int index = (int)shapeType;
		// Sprites are taken in enum order (0 Triangle, 1 Square, 2 Circle); Unknown or
		// out-of-range types keep the current sprite but are still tinted.
		if ((index >= 0) && (index < shapesSprites.Length))
		{
			buttonIcon.sprite = shapesSprites[index];
			buttonIcon.SetNativeSize();
		}
		buttonIcon.color = shapeColor;
		buttonImage.color = shapeColor;
	}
	#endregion

	#region Overriden methods
	protected override string	PressedNotificationString()
	{
		return ButtonWasPressedNotification;
	}
	#endregion
}
