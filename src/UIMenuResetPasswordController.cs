/*
 * Drives the reset-password form. UpdateView copies mail and new password from the inputs and
 * enables reset only when the mail verifies and the password is non-empty. MailText and
 * PasswordText expose those copies. Activate empties everything first, and back returns to login.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenuResetPasswordController : MonoBehaviour {
    [SerializeField] private InputField mailInputField;
    [SerializeField] private InputField newPasswordInputField;
    [SerializeField] private Button resetButton;
    
    private bool valid = false;
	private string mail = string.Empty;
	private string password = string.Empty;
    
    public string MailText{
		get
		{
			return mail;
		}
	}
    
    public string PasswordText{
		get
		{
			return password;
		}
    }
    
    public void Activate()
    {
		mail = string.Empty;
		password = string.Empty;
		
		if (mailInputField && newPasswordInputField)
		{
			mailInputField.text = mail;
			newPasswordInputField.text = password;
		}
		valid = false;
        
        UpdateView();
    }
    
    public void Deactivate()
    {
        // Deactivate leaves the cached mail and password intact, so the getters still return the
        // last input.
        resetButton.interactable = false;
    }
    
    public void UpdateView()
    {
        
        // With any reference missing, the cached values keep whatever they last held.
        if (!mailInputField || !newPasswordInputField || !resetButton)
        {
            return;
        }
        
		mail = mailInputField.text;
		password = newPasswordInputField.text;
        
        valid = Utils.VerifyEmailAddress(mail) && !string.IsNullOrEmpty(password);
        resetButton.interactable = valid;
    }
    
    public void ResetButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.ResetPassword();
    }
    
    public void BackButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.Login);
    }
}
