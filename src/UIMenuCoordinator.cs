/*
 * Drives the menu screens as a small state machine and runs the account flows that sit on top of
 * it. Each state maps to a root GameObject in uiViews, and changes go through a coroutine so that
 * only the latest requested state is applied, at the end of a frame. Login, auto-login,
 * registration and password reset each show a progress alert, wait for the alert to become active,
 * then start a UserProfilesCoordinator request and react to its result notifications. Every
 * handler removes the subscriptions that could reach it before adding the next ones, so
 * subscriptions move along one step at a time. Screen changes after an alert wait for the alert's
 * resign notification.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class UIMenuStateView
{
	public UIMenuCoordinator.StateNames name;
	public GameObject rootViewObject;
	
	public void Activate()
	{
		if(rootViewObject != null)
		{
			rootViewObject.SetActive(true);
			// DontRequireReceiver lets a view root have no Activate handler without Unity logging
			// an error.
			rootViewObject.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void Deactivate()
	{
		if(rootViewObject != null)
		{
			rootViewObject.SendMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
			rootViewObject.SetActive(false);
		}	
	}
}

/// <summary>
/// Scene-wide menu controller that other menu screens reach through SharedInstance.
/// </summary>
public class UIMenuCoordinator : MonoBehaviour
{
	/// <summary>
	/// Looked up by state name, not by position. GetViewIndex returns the first entry whose name
	/// matches, so a duplicate state entry is never shown.
	/// </summary>
	[SerializeField] private UIMenuStateView[] uiViews;
	[SerializeField] private UIAlertController uiAlertController;
	[SerializeField] private UIMenuLoginController uiMenuLoginController;
	[SerializeField] private UIMenuRegisterController uiMenuRegisterController;
	[SerializeField] private UIMenuResetPasswordController uiMenuResetPassword;
    [SerializeField] private UIMenuQRCodeController uiMenuQRCodeController;
	
	/// <summary>
	/// None means no view is shown. PerformChangeState skips both deactivation and activation for
	/// it.
	/// </summary>
	public enum StateNames
	{
		None = -1,
        Titlescreen = 0,
		LandingPage = 1,
		Login = 2,
		Register = 3,
		MainMenu = 4,
		UserProfile = 5,
		Leaderboard = 6,
		InfoScreen = 7,
		ResetPassword = 8,
        QRCode = 9,
	}
	
    /// <summary>
    /// Set in Awake, so whichever instance wakes last is the one callers reach.
    /// </summary>
    public static UIMenuCoordinator SharedInstance;
	private UIMenuCoordinator.StateNames currentState;
    private MusicFader musicFader;
    /// <summary>
    /// Remembers, across a login round trip, that the user asked for extras. It is cleared at the
    /// end of every login outcome and on OK.
    /// </summary>
    public bool UserRequestedUnlockExtras { get; set; }
    

    public void Awake()
    {
        // Assigned in Awake rather than Start so that other objects' Start methods can already use
        // SharedInstance.
        SharedInstance = this;
        musicFader = GetComponent<MusicFader>();
    }

	private void Start()
	{
		// Hides every configured view so that only the state chosen by MenuBoostrap becomes
		// visible.
		foreach(UIMenuStateView view in uiViews)
		{
			if(view != null && view.rootViewObject != null)
			{
				view.Deactivate();
			}
		}
		
		currentState = StateNames.None;
		StartCoroutine(MenuBoostrap());

        if (NativeToolkitManager.Instance)
        {
            NativeToolkitManager.Instance.OnKeyBackPressed += BackButtonPressed;
        }
	}
	
    public void OnDestroy()
    {
        if (NativeToolkitManager.Instance) 
        {
            NativeToolkitManager.Instance.OnKeyBackPressed -= BackButtonPressed;
        }
    }

	/// <summary>
	/// Stopping by name cancels a transition that is still waiting for its frame end, so two calls
	/// in one frame leave only the second state. This works only because the coroutine is also
	/// started by its string name.
	/// </summary>
	public void ChangeState(UIMenuCoordinator.StateNames nextState)
	{
        StopCoroutine("PerformChangeState");
        StartCoroutine("PerformChangeState", nextState);
	}

    /// <summary>
    /// Runs at the end of the frame: it deactivates the current view, records the new state, then
    /// activates its view. If a state has no entry in uiViews, currentState still changes but
    /// nothing is shown. Passing the current state hides and then shows the same view again.
    /// ExitCanceled uses this to bring back a view hidden by an alert.
    /// </summary>
    private IEnumerator PerformChangeState(UIMenuCoordinator.StateNames nextState)
    {
        yield return new WaitForEndOfFrame();

        if (currentState != StateNames.None)
        {
            var currentIndex = GetViewIndex(currentState);

            if (currentIndex >= 0 && currentIndex < uiViews.Length)
            {
                uiViews[currentIndex].Deactivate();
            }
        }

        currentState = nextState;

        if (currentState != StateNames.None)
        {
            var currentIndex = GetViewIndex(currentState);

            if (currentIndex >= 0 && currentIndex < uiViews.Length)
            {
                uiViews[currentIndex].Activate();
            }
        }
    }
	
	/// <summary>
	/// Fills the shared alert controller and presents it. The view for currentState is then hidden,
	/// but currentState itself is left unchanged. Dismissing the alert does not bring the view
	/// back; a later ChangeState does that.
	/// </summary>
	public void PresetAlertWithStyle(UIAlertController.Style style, string titleKey, string messageKey = "", string buttonKey = "")
	{
		uiAlertController.TitleKey = titleKey;
		uiAlertController.MessageKey = messageKey;
		uiAlertController.AlertStyle = style;
		uiAlertController.ButtonKey = buttonKey;
		
		
		uiAlertController.Present();
		if(currentState != StateNames.None)
		{
			var currentIndex = GetViewIndex(currentState);
		
			if(currentIndex >= 0 && currentIndex < uiViews.Length)
			{
				uiViews[currentIndex].Deactivate();
			}
		}
	}
	
	/// <summary>
	/// Needs exactly two button keys. With any other count it returns without showing anything, and
	/// subscriptions the caller has already made stay in place.
	/// </summary>
	public void PresetAlertWithStyleAndButtons(UIAlertController.Style style, string titleKey, string[] buttonKeys, string messageKey = "")
	{
		if(buttonKeys == null || buttonKeys.Length != 2)
		{
			return;
		}
		
		// config
		uiAlertController.TitleKey = titleKey;
		uiAlertController.MessageKey = messageKey;
		uiAlertController.AlertStyle = style;
		uiAlertController.ButtonOneKey = buttonKeys[0];
		uiAlertController.ButtonTwoKey = buttonKeys[1];
		
		// present
		uiAlertController.Present();
		if(currentState != StateNames.None)
		{
			var currentIndex = GetViewIndex(currentState);
		
			if(currentIndex >= 0 && currentIndex < uiViews.Length)
			{
				uiViews[currentIndex].Deactivate();
			}
		}
	}
	
	public void DismissAlert()
	{
		 uiAlertController.Dismiss();
	}
	
	/// <summary>
	/// Fades the menu music out over 0.3 seconds. The integer is cast straight to a game mode, for
	/// example 0 becomes the first value of AppManager.GameModes.
	/// </summary>
	public void StartGame(int modeIndex)
	{
        if (musicFader != null) musicFader.Stop(0.3f);
        AchievementController.DefaultController.GameplayWillStart();
        AppManager.GameModes gameMode = (AppManager.GameModes)modeIndex;
	    AppManager.DefaultManager.StartGame(gameMode, false, 0.3f);
	}
	
	/// <summary>
	/// Guest play always starts Survival, and the true argument marks the guest start.
	/// </summary>
	public void StartGameAsGuest()
	{
        if (musicFader != null) musicFader.Stop(0.3f);
		AppManager.DefaultManager.StartGame(AppManager.GameModes.Survival, true, 0.3f);
	}
	
	/// <summary>
	/// Can be reached directly from the landing page or through the alert-resign subscription made
	/// by LoginProcessFinished. It removes that subscription first so it runs only once.
	/// </summary>
	public void UnlockExtraContent()
	{
        Unsubscribe(UIAlertController.AlertDidResignActiveNotification, "UnlockExtraContent");

        // With no user logged in, it sets the flag and goes to Login. After the login succeeds,
        // LoginProcessFinished sees the flag and calls this method again, which then takes one of
        // the other branches.
        if(UserProfilesCoordinator.DefaultCoordinator.CurrentUser == null)
        {
            UserRequestedUnlockExtras = true;
            ChangeState(StateNames.Login);
        }
        else if (UserProfilesCoordinator.DefaultCoordinator.CurrentUser.UnlockedExtra)
        {
            GoToMainMenu();
        }
        else 
	    {
            // The QR screen is opened in tutorial mode before the user has scanned anything.
            if (uiMenuQRCodeController) uiMenuQRCodeController.IsTutorial = true;
            ChangeState(StateNames.QRCode);
	    }
	}

    /// <summary>
    /// Subscribes to the callback before starting the scan so that the result cannot be missed.
    /// Without a native toolkit, nothing happens.
    /// </summary>
    public void ScanQRCode()
    {
        var iNative = NativeToolkitManager.Instance;
        if (iNative)
        {
            iNative.OnScanQRCodeCallback += QRScanSuccess;
            iNative.ScanQRCode();
        }
    }

    /// <summary>
    /// Unsubscribes itself on the first callback, so each scan result is handled once.
    /// </summary>
    private void QRScanSuccess (string str)
    {
        var iNative = NativeToolkitManager.Instance;
        if (iNative)
        {
            iNative.OnScanQRCodeCallback -= QRScanSuccess;
        }

        // Only an exact, case-sensitive match with the fixed unlock code unlocks the extras. Any
        // other string shows the failure alert.
        if ("UNLOCK_CODE_PLACEHOLDER".Equals(str))
        {
            var userProfiles = UserProfilesCoordinator.DefaultCoordinator;
            if (userProfiles)
            {
                // Unlocks for CurrentUser, which UnlockExtraContent has made sure is logged in
                // before this screen can be reached.
                userProfiles.UnlockExtras(userProfiles.CurrentUser);
            }

            if (uiMenuQRCodeController) uiMenuQRCodeController.IsTutorial = false;
            // Changing to the state that is already current hides and then shows the QR view, so
            // it redraws with IsTutorial false.
            ChangeState(StateNames.QRCode);
        }
        else
        {
            // Reuses LoginProcessFinished as the OK handler. It dismisses the alert and then goes
            // to the main menu, or back into UnlockExtraContent if the flag is set.
            Subscribe(UIAlertController.AlertButtonWasPressedNotification, "LoginProcessFinished");
            PresetAlertWithStyle(UIAlertController.Style.ErrorView, "qrcode_failure_title", "qrcode_failure_text", "popup_ok");
        }
    }
    
	/// <summary>
	/// Linear search over uiViews that returns the first match, or -1 when no view has this state.
	/// </summary>
	private int GetViewIndex(StateNames stateName)
	{
		for(var i=0;i<uiViews.Length;i++)
		{
			if(uiViews[i].name == stateName)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Waits until the end of the first frame so that every view has been hidden by Start, then
	/// asks AppManager for the opening state and starts the menu music.
	/// </summary>
	private IEnumerator MenuBoostrap()
	{
		yield return new WaitForEndOfFrame();

		ChangeState(AppManager.DefaultManager.StartingMenuState);

        if (musicFader != null) musicFader.Play(0.3f);
	}
	
	/// <summary>
	/// On the title screen, or when no state is shown, the back key quits at once. Anywhere else it
	/// asks for confirmation: button one quits and button two calls ExitCanceled.
	/// </summary>
	private void BackButtonPressed()
	{
		if(currentState == StateNames.None || currentState == StateNames.Titlescreen)
		{
			CloseApp();
		}
		else
		{
			Subscribe(UIAlertController.AlertButtonWasPressedNotification, "CloseApp");
			Subscribe(UIAlertController.AlertButtonTwoWasPressedNotification, "ExitCanceled");
			PresetAlertWithStyleAndButtons(UIAlertController.Style.InfoView, "popup_exit_prompt", new string[] {"popup_ok", "popup_cancel"}, "popup_exit_prompt_msg");
		}
	}
	
	/// <summary>
	/// Removes both exit-prompt handlers and dismisses the alert. It then re-applies the current
	/// state, because presenting the alert hid the current view.
	/// </summary>
	private void ExitCanceled()
	{
		Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CloseApp");
		Unsubscribe(UIAlertController.AlertButtonTwoWasPressedNotification, "ExitCanceled");
		DismissAlert();
		ChangeState(currentState);
	}
	
	private void CloseApp()
	{
		Application.Quit();
	}

    /// <summary>
    /// Without a stored user there is nothing to log in with, so it goes to the landing page.
    /// Otherwise the login request starts only after the progress alert reports that it is active.
    /// </summary>
    public void AutoLogin()
    {
        if (UserProfilesCoordinator.DefaultCoordinator.CurrentUser == null)
        {
            ChangeState(StateNames.LandingPage);
            return;
        }

        Subscribe(UIAlertController.AlertDidBecomeActiveNotification, "AutoLoginStarted");
        PresetAlertWithStyle(UIAlertController.Style.ProgressView, string.Empty, "popup_working", string.Empty);
    }

    private void AutoLoginStarted()
    {
        // One-shot: removed first so that a later alert becoming active does not start a second
        // auto-login.
        Unsubscribe(UIAlertController.AlertDidBecomeActiveNotification, "AutoLoginStarted");

        Subscribe("AutoLoginDidSucceed", "LoginSucceeded");
        Subscribe("AutoLoginDidFail", "LoginFailed");
        Subscribe("AutoLoginMustVerify", "LoginMustVerify");
        // Button one of the progress alert acts as Cancel for the running request.
        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");
        UserProfilesCoordinator.DefaultCoordinator.AutoLoginWithUser(UserProfilesCoordinator.DefaultCoordinator.CurrentUser);
    }

    public void LoginWithMail()
    {
        Subscribe(UIAlertController.AlertDidBecomeActiveNotification, "LoginWithMailStarted");
        PresetAlertWithStyle(UIAlertController.Style.ProgressView, string.Empty, "popup_working", string.Empty);
    }

    public void LoginWithMailStarted()
    {
        Unsubscribe(UIAlertController.AlertDidBecomeActiveNotification, "LoginWithMailStarted");

        Subscribe("MailLoginDidSucceed", "LoginSucceeded");
        Subscribe("MailLoginDidFail", "LoginFailed");
        Subscribe("MailLoginWrongUsernameOrPassword", "LoginWrongUP");
        Subscribe("MailLoginMustVerify", "LoginMustVerify");
        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");
        // Credentials are read from the login screen when the request starts, not when the button
        // is pressed.
        UserProfilesCoordinator.DefaultCoordinator.LoginWithMail(uiMenuLoginController.LoggingInMail, uiMenuLoginController.LoggingInPassword);
    }

    public void LoginWithFacebook()
    {
    }

    public void LoginWithFacebookStarted()
    {
    }

    /// <summary>
    /// Shared by the auto-login and mail-login flows, so it removes both sets of handlers before
    /// fetching the user's data.
    /// </summary>
    private void LoginSucceeded()
    {
        Unsubscribe("AutoLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("AutoLoginDidFail", "LoginFailed");
        Unsubscribe("AutoLoginMustVerify", "LoginMustVerify");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Unsubscribe("MailLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("MailLoginDidFail", "LoginFailed");
        Unsubscribe("MailLoginWrongUsernameOrPassword", "LoginWrongUP");
        Unsubscribe("MailLoginMustVerify", "LoginMustVerify");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        GetUserData();
    }

	/// <summary>
	/// First step of the post-login chain: user info, then achievements, then LoginProcessFinished.
	/// If user info fails, the chain jumps straight to LoginProcessFinished and skips achievements.
	/// </summary>
	private void GetUserData()
	{
		Subscribe("GetUserInfoDidSucceed", "GetUserDataSucceeded");
        Subscribe("GetUserInfoDidFail", "LoginProcessFinished");
		UserProfilesCoordinator.DefaultCoordinator.GetUserInfo(UserProfilesCoordinator.DefaultCoordinator.CurrentUser);
	}
	
	private void GetUserDataSucceeded()
	{
		Unsubscribe("GetUserInfoDidSucceed", "GetUserDataSucceeded");
        Unsubscribe("GetUserInfoDidFail", "LoginProcessFinished");
        GetAchievements();
	}
	
    private void GetAchievements()
    {
        // Every achievements outcome, including not found, ends the login process the same way.
        Subscribe("GetAchievementsDidSucceed", "LoginProcessFinished");
        Subscribe("GetAchievementsDidFail", "LoginProcessFinished");
        Subscribe("GetAchievementNotFound", "LoginProcessFinished");
        UserProfilesCoordinator.DefaultCoordinator.GetAchievements();
    }

    /// <summary>
    /// Removes every route that could have called it, including the QR failure OK button. It then
    /// chooses where to go once the alert has finished resigning. The flag is read before it is
    /// cleared, so one pending unlock request is carried into UnlockExtraContent.
    /// </summary>
    private void LoginProcessFinished()
	{
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "LoginProcessFinished");
        Unsubscribe("GetUserInfoDidFail", "LoginProcessFinished");
        Unsubscribe("GetAchievementsDidSucceed", "LoginProcessFinished");
        Unsubscribe("GetAchievementsDidFail", "LoginProcessFinished");
        Unsubscribe("GetAchievementNotFound", "LoginProcessFinished");

        if (UserRequestedUnlockExtras)
        {
            Subscribe(UIAlertController.AlertDidResignActiveNotification, "UnlockExtraContent");
        }
        else
        {
            Subscribe(UIAlertController.AlertDidResignActiveNotification, "GoToMainMenu");            
        }

        UserRequestedUnlockExtras = false;

		DismissAlert();
	}
	
	/// <summary>
	/// Clears the extras request so that a later successful login does not jump to unlocking. It
	/// then replaces the progress alert with a generic error whose OK button leads to the landing
	/// page.
	/// </summary>
	private void LoginFailed()
	{
        UserRequestedUnlockExtras = false;

        Unsubscribe("AutoLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("AutoLoginDidFail", "LoginFailed");
        Unsubscribe("AutoLoginMustVerify", "LoginMustVerify");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Unsubscribe("MailLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("MailLoginDidFail", "LoginFailed");
        Unsubscribe("MailLoginWrongUsernameOrPassword", "LoginWrongUP");
        Unsubscribe("MailLoginMustVerify", "LoginMustVerify");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

		Subscribe(UIAlertController.AlertButtonWasPressedNotification, "OKButtonPressed");
		PresetAlertWithStyle(UIAlertController.Style.ErrorView, "popup_title_error", "popup_error_generic", string.Empty);
	}

    public void ResetPassword()
    {
        Subscribe(UIAlertController.AlertDidBecomeActiveNotification, "ResetPasswordStarted");
        PresetAlertWithStyle(UIAlertController.Style.ProgressView, string.Empty, "popup_working", string.Empty);
    }

    private void ResetPasswordStarted()
    {
        Unsubscribe(UIAlertController.AlertDidBecomeActiveNotification, "ResetPasswordStarted");

        Subscribe("ResetPasswordDidSucceed", "ResetPasswordSucceeded");
        Subscribe("ResetPasswordDidFail", "ResetPasswordFailed");
        Subscribe("ResetPasswordNotFound", "ResetPasswordNotFound");
        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");
        // Sends the mail and new password from the reset screen.
        UserProfilesCoordinator.DefaultCoordinator.ResetPassword(uiMenuResetPassword.MailText, uiMenuResetPassword.PasswordText);
    }

    private void ResetPasswordSucceeded()
    {
        Unsubscribe("ResetPasswordDidSucceed", "ResetPasswordSucceeded");
        Unsubscribe("ResetPasswordDidFail", "ResetPasswordFailed");
        Unsubscribe("ResetPasswordNotFound", "ResetPasswordNotFound");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "OKButtonPressed");
        PresetAlertWithStyle(UIAlertController.Style.InfoView, string.Empty, "popup_reset_password", string.Empty);
    }

    private void ResetPasswordFailed()
    {
        Unsubscribe("ResetPasswordDidSucceed", "ResetPasswordSucceeded");
        Unsubscribe("ResetPasswordDidFail", "ResetPasswordFailed");
        Unsubscribe("ResetPasswordNotFound", "ResetPasswordNotFound");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "OKButtonPressed");
        PresetAlertWithStyle(UIAlertController.Style.ErrorView, "popup_title_error", "popup_error_generic", string.Empty);
    }

    private void ResetPasswordNotFound()
    {
        Unsubscribe("ResetPasswordDidSucceed", "ResetPasswordSucceeded");
        Unsubscribe("ResetPasswordDidFail", "ResetPasswordFailed");
        Unsubscribe("ResetPasswordNotFound", "ResetPasswordNotFound");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "OKButtonPressed");
        PresetAlertWithStyle(UIAlertController.Style.ErrorView, "popup_title_error", "popup_error_invalid_user", string.Empty);
    }

    /// <summary>
    /// Common OK handler for error and info alerts. The landing page is shown only after the alert
    /// has resigned.
    /// </summary>
    private void OKButtonPressed()
    {
        UserRequestedUnlockExtras = false;

        Subscribe(UIAlertController.AlertDidResignActiveNotification, "GoToLanding");

        DismissAlert();
    }

    /// <summary>
    /// Catch-all teardown. It is subscribed as Cancel in the login, auto-login, reset and
    /// registration flows, and as button two of the verify prompt. So it removes the handlers of
    /// every one of these flows, cancels the pending request, logs out, and returns to the landing
    /// page once the alert closes.
    /// </summary>
    private void CancelButtonPressed()
    {
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "ConfirmButtonPressed");
        Unsubscribe(UIAlertController.AlertButtonTwoWasPressedNotification, "CancelButtonPressed");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");


        Unsubscribe("AutoLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("AutoLoginDidFail", "LoginFailed");
        Unsubscribe("AutoLoginMustVerify", "LoginMustVerify");

        Unsubscribe("MailLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("MailLoginDidFail", "LoginFailed");
        Unsubscribe("MailLoginWrongUsernameOrPassword", "LoginWrongUP");
        Unsubscribe("MailLoginMustVerify", "LoginMustVerify");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "ConfirmButtonPressed");
        Unsubscribe(UIAlertController.AlertButtonTwoWasPressedNotification, "CancelButtonPressed");
        
        Unsubscribe("MailRegistrationDidSucceed", "RegistrationSucceded");
        Unsubscribe("MailRegistrationDidFail", "RegistrationFailed");
        Unsubscribe("MailRegistrationInUse", "RegistrationFailedInUse");
        Unsubscribe("MailRegistrationNickInUse", "RegistrationFailedNickInUse");

        Unsubscribe("ResetPasswordDidSucceed", "ResetPasswordSucceeded");
        Unsubscribe("ResetPasswordDidFail", "ResetPasswordFailed");
        Unsubscribe("ResetPasswordNotFound", "ResetPasswordNotFound");

        Subscribe(UIAlertController.AlertDidResignActiveNotification, "GoToLanding");
        UserProfilesCoordinator.DefaultCoordinator.CancelCurrentRequest();
        UserProfilesCoordinator.DefaultCoordinator.Logout();

        DismissAlert();
    }

    /// <summary>
    /// Only the mail flow can report wrong credentials, so only its handlers are removed here.
    /// </summary>
    private void LoginWrongUP()
    {
        Unsubscribe("MailLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("MailLoginDidFail", "LoginFailed");
        Unsubscribe("MailLoginWrongUsernameOrPassword", "LoginWrongUP");
        Unsubscribe("MailLoginMustVerify", "LoginMustVerify");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "OKButtonPressed");
        PresetAlertWithStyle(UIAlertController.Style.ErrorView, "popup_title_error", "popup_error_invalid_user", string.Empty);
    }

    /// <summary>
    /// Offers a two-button prompt. Confirm calls ConfirmButtonPressed, and Cancel goes through
    /// CancelButtonPressed, which logs the user out.
    /// </summary>
    private void LoginMustVerify()
    {
        Unsubscribe("AutoLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("AutoLoginDidFail", "LoginFailed");
        Unsubscribe("AutoLoginMustVerify", "LoginMustVerify");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Unsubscribe("MailLoginDidSucceed", "LoginSucceeded");
        Unsubscribe("MailLoginDidFail", "LoginFailed");
        Unsubscribe("MailLoginWrongUsernameOrPassword", "LoginWrongUP");
        Unsubscribe("MailLoginMustVerify", "LoginMustVerify");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "ConfirmButtonPressed");
        Subscribe(UIAlertController.AlertButtonTwoWasPressedNotification, "CancelButtonPressed");
        PresetAlertWithStyleAndButtons(UIAlertController.Style.ErrorView, "popup_title_error", new string[] { "popup_button_confirm", "popup_cancel" }, "popup_error_validate_mail");
    }

    public void ConfirmButtonPressed()
    {
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "ConfirmButtonPressed");
        Unsubscribe(UIAlertController.AlertButtonTwoWasPressedNotification, "CancelButtonPressed");

        // The alert is presented before its OK handler is added. This is enough because the
        // handler only reacts to a later button press.
        PresetAlertWithStyle(UIAlertController.Style.InfoView, string.Empty, "popup_confirmationsent", "popup_button_goback");
        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "OKButtonPressed");
    }

    public void RegistrationWithMail()
    {
        Subscribe(UIAlertController.AlertDidBecomeActiveNotification, "RegistrationWithMailStarted");
        PresetAlertWithStyle(UIAlertController.Style.ProgressView, string.Empty, "popup_working", string.Empty);
    }

    private void RegistrationWithMailStarted()
    {
        Unsubscribe(UIAlertController.AlertDidBecomeActiveNotification, "RegistrationWithMailStarted");

        Subscribe("MailRegistrationDidSucceed", "RegistrationSucceded");
        Subscribe("MailRegistrationDidFail", "RegistrationFailed");
        Subscribe("MailRegistrationInUse", "RegistrationFailedInUse");
        Subscribe("MailRegistrationNickInUse", "RegistrationFailedNickInUse");
        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");
        // All four registration fields, including the terms checkbox state, are read from the
        // register screen when the request starts.
        UserProfilesCoordinator.DefaultCoordinator.RegisterWithMail(uiMenuRegisterController.EmailText, uiMenuRegisterController.PasswordText, uiMenuRegisterController.NicknameText, uiMenuRegisterController.ConditionAccepted);
    }

    public void RegistrationWithFacebook()
    {

    }

    private void RegistrationWithFacebookStarted()
    {

    }

    private void RegistrationSucceded()
    {
        Unsubscribe("MailRegistrationDidSucceed", "RegistrationSucceded");
        Unsubscribe("MailRegistrationDidFail", "RegistrationFailed");
        Unsubscribe("MailRegistrationInUse", "RegistrationFailedInUse");
        Unsubscribe("MailRegistrationNickInUse", "RegistrationFailedNickInUse");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        // The main menu is shown only after the progress alert has finished resigning.
        Subscribe(UIAlertController.AlertDidResignActiveNotification, "GoToMainMenu");
        DismissAlert();
    }

    private void RegistrationFailed()
    {
        Unsubscribe("MailRegistrationDidSucceed", "RegistrationSucceded");
        Unsubscribe("MailRegistrationDidFail", "RegistrationFailed");
        Unsubscribe("MailRegistrationInUse", "RegistrationFailedInUse");
        Unsubscribe("MailRegistrationNickInUse", "RegistrationFailedNickInUse");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "OKButtonPressed");
        PresetAlertWithStyle(UIAlertController.Style.ErrorView, "popup_title_error", "popup_error_generic", string.Empty);
    }

    private void RegistrationFailedInUse()
    {
        Unsubscribe("MailRegistrationDidSucceed", "RegistrationSucceded");
        Unsubscribe("MailRegistrationDidFail", "RegistrationFailed");
        Unsubscribe("MailRegistrationInUse", "RegistrationFailedInUse");
        Unsubscribe("MailRegistrationNickInUse", "RegistrationFailedNickInUse");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "OKButtonPressed");
        PresetAlertWithStyle(UIAlertController.Style.ErrorView, "popup_title_error", "popup_error_invalid_mail", string.Empty);
    }

    private void RegistrationFailedNickInUse()
    {
        Unsubscribe("MailRegistrationDidSucceed", "RegistrationSucceded");
        Unsubscribe("MailRegistrationDidFail", "RegistrationFailed");
        Unsubscribe("MailRegistrationInUse", "RegistrationFailedInUse");
        Unsubscribe("MailRegistrationNickInUse", "RegistrationFailedNickInUse");
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "CancelButtonPressed");

        // Offers a go-back button instead of OK so the user can return to the form and change the
        // nickname.
        Subscribe(UIAlertController.AlertButtonWasPressedNotification, "GoBackToRegistration");
        PresetAlertWithStyle(UIAlertController.Style.ErrorView, "popup_title_error", "popup_error_nickname_used", "popup_button_goback");
    }

    private void GoBackToRegistration()
    {
        Unsubscribe(UIAlertController.AlertButtonWasPressedNotification, "GoBackToRegistration");
        Subscribe(UIAlertController.AlertDidResignActiveNotification, "GoToRegistration");
        // Keeps the typed fields so the register screen does not clear them when it is activated
        // again.
        uiMenuRegisterController.DontClearFields = true;
        DismissAlert();
    }
	
	/// <summary>
	/// Reached either from LoginProcessFinished's resign subscription or directly from
	/// UnlockExtraContent. It removes both possible resign subscriptions so neither fires when a
	/// later alert resigns.
	/// </summary>
	private void GoToMainMenu()
	{
        Unsubscribe(UIAlertController.AlertDidResignActiveNotification, "UnlockExtraContent");
		Unsubscribe(UIAlertController.AlertDidResignActiveNotification, "GoToMainMenu");
		ChangeState(StateNames.MainMenu);
	}
		
	/// <summary>
	/// One-shot handler: it removes its own resign subscription before changing screens.
	/// </summary>
	private void GoToLogin()
	{
		Unsubscribe(UIAlertController.AlertDidResignActiveNotification, "GoToLogin");
		ChangeState(StateNames.Login);
	}
		
	private void GoToRegistration()
	{
		Unsubscribe(UIAlertController.AlertDidResignActiveNotification, "GoToRegistration");
		ChangeState(StateNames.Register);
	}

	private void GoToLanding()
	{
		Unsubscribe(UIAlertController.AlertDidResignActiveNotification, "GoToLanding");
		ChangeState(StateNames.LandingPage);
	}

	/// <summary>
	/// The message is the name of this class's method that handles the notification. Unsubscribe
	/// must use the same pair to remove it.
	/// </summary>
	private void Subscribe(string notification, string message)
	{
		NotificationCenter.DefaultCenter.AddSubscriber(notification, this, message);
	}
	
	private void Unsubscribe(string notification, string message)
	{
		NotificationCenter.DefaultCenter.RemoveSubscriber(notification, this, message);
	}
}
