/*
 * Runs the email login panel. It caches the typed email and password and enables the login button
 * only when the email passes Utils.VerifyEmailAddress and the password is non-empty. Button
 * presses go to the shared UIMenuCoordinator as state changes or a mail login. Activate empties
 * both inputs and then calls UpdateView, which also shows or hides the register section, separator
 * and title text by the coordinator's UserRequestedUnlockExtras flag. UpdateView also picks
 * English or Italian underline images.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenuLoginController : MonoBehaviour
{
	
	[SerializeField] private InputField emailInputField;
	[SerializeField] private InputField passwordInputField;
	[SerializeField] private Image forgotLineEN;
	[SerializeField] private Image forgotLineIT;
	[SerializeField] private Image registerLineEN;
	[SerializeField] private Image registerLineIT;
	[SerializeField] private Text panelTitleLabel;
	[SerializeField] private Image separatorImage;
    [SerializeField] private RectTransform loginWithMailRoot;
    [SerializeField] private RectTransform registerRoot;
    [SerializeField] private RectTransform loginwithFBRoot;
    [SerializeField] private Button loginButton;
    
    private bool valid = false;
    
	private string email = string.Empty;
	private string password = string.Empty;
    
    public void Activate()
    {
		email = string.Empty;
		password = string.Empty;
		// The null check guards only the clearing; UpdateView, called at the end, reads both
		// fields' text regardless.
		if (emailInputField && passwordInputField)
		{
			emailInputField.text = string.Empty;
			passwordInputField.text = string.Empty;
		}
		valid = false;
        UpdateView();
    }
    
    public void Deactivate()
    {
        loginButton.interactable = false;
	}
    
    public string LoggingInMail
    {
        get
        {
            // Reads the live field text rather than the cached email, so it reflects input even
            // before a value-changed handler runs.
            return emailInputField.text;
        }
    }
    
    public string LoggingInPassword
    {
        get
        {
            return passwordInputField.text;
        }
    }
     
    public void BackButtonWasPressed()
    {
		// Clearing the unlock-extras flag before leaving means the next UpdateView on this panel
		// shows the plain title and hides the register section.
		UIMenuCoordinator.SharedInstance.UserRequestedUnlockExtras = false;
        UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.LandingPage);
	}
    
    public void LoginButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.LoginWithMail();
    }
    
    public void ForgotPasswordButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.ResetPassword);
    }
    
    public void RegisterButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.Register);
    }
	
    public void EmailOnValueChanged()
    {
		email = emailInputField.text;
        // Each handler combines its fresh value with the other cached one, so the button turns on
        // from whichever field completes the pair last.
        valid = Utils.VerifyEmailAddress(email) && !string.IsNullOrEmpty(password);
        loginButton.interactable = valid;
    }
    
	public void PasswordOnValueChanged()
    {
		password = passwordInputField.text;
        valid = Utils.VerifyEmailAddress(email) && !string.IsNullOrEmpty(password);
        loginButton.interactable = valid;
	}
    
    public void UpdateView()
    {
		email = emailInputField.text;
		password = passwordInputField.text;		
        valid = Utils.VerifyEmailAddress(email) && !string.IsNullOrEmpty(password);
        loginButton.interactable = valid;
        
		bool userRequestedUnlock = UIMenuCoordinator.SharedInstance.UserRequestedUnlockExtras;
        // The register section and its separator appear only when the user came here to unlock
        // extras.
        registerRoot.gameObject.SetActive(userRequestedUnlock);
        separatorImage.enabled = userRequestedUnlock;
		
        UILocalize panelTitleLocalize = panelTitleLabel.GetComponent<UILocalize>();
        if (panelTitleLocalize != null)
        {
			panelTitleLocalize.key = (userRequestedUnlock) ? "login_extra_title" : "login_title";
			// Setting the key alone does not change the visible text; OnLocalize makes the label
			// re-read its string for the new key now.
			panelTitleLocalize.SendMessage("OnLocalize");
		}
		
		// Any language other than "English" shows the Italian underline images.
		bool languageEN = (Localization.language == "English");
		forgotLineEN.enabled = languageEN;
		forgotLineIT.enabled = !languageEN;
		registerLineEN.enabled = languageEN;
		registerLineIT.enabled = !languageEN;
		
	}

}
