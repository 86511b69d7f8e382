/*
 * A button whose label shows a localized trivia answer; presses publish this class's own
 * notification name, which is what MinigameTriviaController subscribes to.
 */
using UnityEngine;

public class MinigameTriviaButton : MinigameButton
{
	public static readonly string ButtonWasPressedNotification = "MinigameTriviaButtonWasPressed";
	
	[SerializeField]
	private UILocalize answerLocalize;
	
	private string answerKey;
	public string AnswerKey
	{
		get { return answerKey; }
		set
		{ 
			answerKey = value;
			
			// Set the button status
			if (answerLocalize != null)
			{
				answerLocalize.key = answerKey;
				// Setting the key alone does not redraw the label; this message asks the localize
				// component to fetch the text for the new key now.
				answerLocalize.SendMessage("OnLocalize");
			}
		}
	}

	public override void Start ()
	{
		// Do the base stuff
		base.Start ();
		
		// Unconfigure the button
		Reset();
	}
	
	protected override string PressedNotificationString ()
	{
		return ButtonWasPressedNotification;
	}
}
