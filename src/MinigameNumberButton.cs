/*
 * A minigame button that shows an integer: setting NumberValue stores it and refreshes the label
 * at once, and its presses carry this class's own notification name.
 */
using UnityEngine;
using UnityEngine.UI;

public class	MinigameNumberButton : MinigameButton
{

	#region Editor variables
	[SerializeField]
	private Text		numberLabel;
	#endregion

	#region Notification names
	public static readonly string ButtonWasPressedNotification	= "MinigameNumberButtonWasPressed";
	#endregion

	#region Instance variables
	private int			numberValue;
	#endregion

	#region Properties
	public int			NumberValue
	{
		set
		{
			numberValue = value;
			UpdateView();
		}
		get
		{
			return numberValue;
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
		if (numberLabel != null)
		{
			numberLabel.text = string.Format("{0}", numberValue);
		}
	}
	#endregion

	#region Overriden methods
	/// <summary>
	/// Returns the name that all three number controllers subscribe to, so their handlers receive
	/// presses from these buttons.
	/// </summary>
	protected override string	PressedNotificationString()
	{
		return ButtonWasPressedNotification;
	}
	#endregion
}
