/*
 * Info screen that shows a localized title and message by key. Setting a key updates its
 * UILocalize component at once, and activating the view scrolls back to the top and refreshes both
 * texts. Its back button returns to registration without clearing the form.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenuInfoScreenController : MonoBehaviour {
	[SerializeField] private UILocalize titleLocalize;
	[SerializeField] private UILocalize messageLocalize;
	[SerializeField] private ScrollRect scroll;
	[SerializeField] private UIMenuRegisterController register;
	
	private string titleKey;
	private string messageKey;
	
	/// <summary>
	/// The setter writes straight into titleLocalize, so titleLocalize must be assigned before a
	/// key is set.
	/// </summary>
	public string TitleKey
	{
		get{return titleKey;}
		set{
			titleKey = value;
			titleLocalize.key = titleKey;
		}
	}
	
	public string MessageKey
	{
		get{return messageKey;}
		set{
			messageKey = value;
			messageLocalize.key = messageKey;
		}
	}
	
	public void Activate()
	{
		UpdateView();
	}
    
    /// <summary>
    /// Sets DontClearFields first so that the register screen keeps the user's input when it is
    /// activated again.
    /// </summary>
    public void BackButtonWasPressed()
    {
        register.DontClearFields = true;
        UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.Register);
    }

	public void UpdateView()
	{
        if (scroll)
        {
            // In a ScrollRect, a normalized vertical position of 1 is the top of the content.
            scroll.verticalNormalizedPosition = 1f;
        }
		
		// Sends the key again and asks the UILocalize component to redraw, so text set while the
		// view was hidden appears when it is shown.
		if (titleLocalize != null)
		{
			titleLocalize.key = titleKey;
			titleLocalize.SendMessage("OnLocalize");
		}
		
		if (messageLocalize != null)
		{
			messageLocalize.key = messageKey;
			messageLocalize.SendMessage("OnLocalize");
		}
	}
}
