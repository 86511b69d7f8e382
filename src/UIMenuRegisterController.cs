/*
 * Drives the registration form: email, nickname and password fields, a conditions-read toggle, and
 * agree and disagree toggles in one group. Value-changed and end-edit handlers update validity
 * flags. UpdateView enables the register button only when the email verifies, nickname and
 * password are non-empty, conditions are marked read and one consent toggle is on. Stored texts
 * are committed only at end of edit and are exposed with ConditionAccepted through getters for the
 * registration started by RegistrationWithMail. UpdateView also switches between English and
 * Italian button sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMenuRegisterController : MonoBehaviour
{
    [SerializeField] private Toggle conditionToggle;
    [SerializeField] private Toggle agreedToggle;
    [SerializeField] private Toggle disagreedToggle;
    [SerializeField] private InputField emailInputField;
    [SerializeField] private InputField nicknameInputField;
    [SerializeField] private InputField passwordInputField;
    [SerializeField] private Button registerButton;
    private string emailText;
    private string nicknameText;
    private string passwordText;
	private bool conditionsRead;
    private bool conditionAccepted;
    private bool validEmail;
    private bool validNickname;
    private bool validPassword;
    [SerializeField] private UIMenuInfoScreenController infoScreen;
    
    public string EmailText
    {
        get
        {
            return emailText;
        }
    }
    
    public string NicknameText
    {
        get
        {
            return nicknameText;
        }
    }
    
    public string PasswordText
    {
        get
        {
            return passwordText;
        }
    }
    
    public bool ConditionAccepted
    {
        get
        {
            return conditionAccepted;
        }
    }
    
    /// <summary>
    /// One-shot flag: Activate skips the reset once and sets it back to false, so it must be set
    /// again before each activation that should keep the form.
    /// </summary>
    public bool DontClearFields
    {
        get;
        set;
    }
    
    public void Activate()
    {
        if (!DontClearFields)
        {
            ResetUI();
        }
        else
        {
            DontClearFields = false;
        }
        UpdateView();
    }
    
	public void Deactivate()
    {
		// The group forbids an all-off state, so switch-off is allowed briefly to clear both
		// consent toggles and then forbidden again. Clearing the agreed toggle reports false to
		// its handler, so the choice made is kept for the registration that reads it afterwards.
		bool accepted = conditionAccepted;
		agreedToggle.group.allowSwitchOff = true;
        agreedToggle.isOn = false;
        disagreedToggle.isOn = false;
		agreedToggle.group.allowSwitchOff = false;
        conditionToggle.isOn = false;
		conditionAccepted = accepted;
    }
    
    private void ResetUI()
    {
		conditionsRead = false;
        conditionAccepted = false;
        validEmail = false;
        validNickname = false;
        validPassword = false;

        emailText = string.Empty;
        passwordText = string.Empty;
        nicknameText = string.Empty;
        nicknameInputField.text = string.Empty;
        emailInputField.text = string.Empty;
        passwordInputField.text = string.Empty;
        // Same switch-off sequence as Deactivate, here leaving conditionAccepted false since
        // ResetUI clears the choice.
        agreedToggle.group.allowSwitchOff = true;
        agreedToggle.isOn = false;
        disagreedToggle.isOn = false;
        agreedToggle.group.allowSwitchOff = false;
        conditionToggle.isOn = false;
    }
    
    public void BackButtonWasPressed()
    {
		UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.LandingPage);
    }
    
    public void RegisterButtonWasPressed()
    {
        UIMenuCoordinator.SharedInstance.RegistrationWithMail();
    }

    public void EmailFieldOnValueChanged(string text)
    {
        // Value-changed handlers update only validity; emailText, nicknameText and passwordText
        // are stored only in InputFieldDidEndEdit, so the getters show the last committed text.
        validEmail = Utils.VerifyEmailAddress(text);
        UpdateView();
    }
    
    public void NicknameFieldOnValueChanged(string text)
    {
        // A null text leaves the previous validity and view unchanged.
        if (text != null)
        {
            validNickname = text.Length > 0;
            UpdateView();
        }
    }
    
    public void PasswordFieldOnValueChanged(string text)
    {
        if (text != null)
        {
            validPassword = text.Length > 0;
            UpdateView();
        }
    }
    
    public void InputFieldDidEndEdit(InputField textField)
    {
        // Fields are told apart by reference; any other InputField only triggers the refresh.
        if (textField == emailInputField)
        {
            emailText = textField.text;
            validEmail = Utils.VerifyEmailAddress(emailText);
        }
        else if (textField == nicknameInputField)
        {
            nicknameText = textField.text;
            validNickname = nicknameText.Length > 0;
        }
        else if (textField == passwordInputField)
        {
            passwordText = passwordInputField.text;
            validPassword = passwordText.Length > 0;
        }
        
        UpdateView();
    }
    
    public void ConditionsToggleOnValueChanged(bool newValue)
    {
        conditionsRead = newValue;
        UpdateView();
    }
	
	public void AgreementToggleOnValueChanged(bool newValue)
	{
        // Only the agreed toggle feeds this flag, while the register button accepts either consent
        // toggle, so registration may proceed with conditionAccepted false.
        conditionAccepted = newValue;
		UpdateView();
	}
	
	public void LegalNotesButtonPressed()
	{
        // The keys are placed on the shared info screen before the state change so it has them
        // when it opens.
        infoScreen.TitleKey = "note_legali_title";
        infoScreen.MessageKey = "note_legali";
		UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.InfoScreen);
	}
	
	public void InfoButtonPressed()
	{
        infoScreen.TitleKey = "informativa_title";
        infoScreen.MessageKey = "informativa";
        UIMenuCoordinator.SharedInstance.ChangeState(UIMenuCoordinator.StateNames.InfoScreen);
    }
    
    void UpdateView()
    {
        if (registerButton != null)
        {
            // For example a valid email, nickname "a", any password and conditions read still
            // leave the button off until one consent toggle is on.
            registerButton.interactable = validEmail && validNickname && validPassword && conditionsRead && (agreedToggle.isOn || disagreedToggle.isOn);
        }
        
		// Any language other than "English" shows the Italian set; null entries in either array
		// are skipped.
		bool languageEN = (Localization.language == "English");
		foreach(GameObject g in ghostButtonEN)
		{
			if (g != null)
			{
				g.SetActive(languageEN);
			}
        }
		
		foreach(GameObject g in ghostButtonsIT)
		{
			if (g != null)
			{
				g.SetActive(!languageEN);
			}
		}
	}
	
	[SerializeField] private GameObject[] ghostButtonsIT;
	[SerializeField] private GameObject[] ghostButtonEN;

}
