/*
 * Keeps the locally stored user profiles in PlayerPrefs and runs the account requests to the game
 * server (mail login and registration, auto login, user info, scores, leaderboards, achievements,
 * password reset) through NetworkServiceController. A request method stores any pending
 * credentials in the loggingIn fields and passes a success and a failure callback to the network
 * controller. The success callback parses the JSON reply, which counts as successful only when its
 * "result" field is "OK" and reports specific cases through "message" when it is "ERROR". It then
 * updates the current profile and PlayerPrefs and publishes one of the event-name constants
 * through NotificationCenter. The current user is known only by currentUserMail, which CurrentUser
 * resolves against the loaded profile list; because replies arrive later, callers should react to
 * the published events rather than read state right after a request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class UserProfilesCoordinator : MonoBehaviour {
	
	private const string DefaultCoordinatorName = "Default UserProfilesCoordinator";
	/// <summary>
	/// These strings are the notification names that Notify publishes; listeners must compare
	/// against these exact values, so renaming a value changes what they receive.
	/// </summary>
	public const string MailLoginSuccessEvent = "MailLoginDidSucceed";
	public const string MailLoginFailEvent = "MailLoginDidFail";
	public const string MailLoginWrongUPEvent = "MailLoginWrongUsernameOrPassword";
	public const string MailLoginMustVerifyEvent = "MailLoginMustVerify";
	public const string MailRegSuccessEvent = "MailRegistrationDidSucceed";
	public const string MailRegFailEvent = "MailRegistrationDidFail";
	public const string MailRegInUseEvent = "MailRegistrationInUse";
	public const string MailRegNickInUseEvent = "MailRegistrationNickInUse";
	public const string AutoLoginSuccessEvent = "AutoLoginDidSucceed";
	public const string AutoLoginFailEvent = "AutoLoginDidFail";
	public const string AutoLoginMustVerifyEvent = "AutoLoginMustVerify";
	public const string GetUserInfoSuccessEvent = "GetUserInfoDidSucceed";
	public const string GetUserInfoFailEvent = "GetUserInfoDidFail";
	public const string SetUserScoreSuccessEvent = "SetUserScoreDidSucceed";
	public const string SetUserScoreFailEvent = "SetUserScoreDidFail";
	public const string SetUserScoreNotFoundEvent = "SetUserScoreNotFound";
	public const string SetUserScoreNotHighScoreEvent = "SetUserScoreNotHighScore";
	public const string GetUserHighScoreSuccessEvent = "GetUserHighScoreDidSucceed";
	public const string GetUserHighScoreFailEvent = "GetUserHighScoreDidFail";
	public const string GetUserHighScoreNotFoundEvent = "GetUserHighScoreNotFound";
	public const string GetHighScoreSuccessEvent = "GetHighScoreDidSucceed";
	public const string GetHighScoreFailEvent  = "GetHighScoreDidFail";
	public const string GetHighScoreNotFoundEvent  = "GetHighScoreNotFound";
	public const string GetAchievSuccessEvent = "GetAchievementsDidSucceed";
	public const string GetAchievFailEvent = "GetAchievementsDidFail";
	public const string GetAchievNotFoundEvent  = "GetAchievementNotFound";
	public const string SetAchievStatusSuccessEvent = "SetAchievementStatusDidSucceed";
	public const string SetAchieStatusFailEvent = "SetAchievementStatusDidFail";
	public const string SetAchievStatusNotFoundEvent  = "SetAchievementStatusNotFound";
	public const string ResetPWDSuccessEvent= "ResetPasswordDidSucceed";
	public const string ResetPWDFailEvent  = "ResetPasswordDidFail";
	public const string ResetPWDNotFoundEvent = "ResetPasswordNotFound";
	public const string LogoutEvent = "Logout";
	
	private static UserProfilesCoordinator defaultCoordinator;
	
	/// <summary>
	/// Cache for the CurrentUser getter; it is rechecked against currentUserMail on every read.
	/// </summary>
	private UserProfile currentUser;
	private NetworkServiceController networkServiceController;
	
	/// <summary>
	/// A profile's list index is also its PlayerPrefs slot ("UserProfile" + index), which Save and
	/// SaveDirtyUsers both rely on.
	/// </summary>
	private List<UserProfile> userProfiles = new List<UserProfile>();
	/// <summary>
	/// "None" acts as the 'no value' marker for these fields; CurrentUser treats a mail of "None"
	/// as no logged-in user because no stored profile is expected to carry that mail.
	/// </summary>
	private string currentUserMail = "None";
	private string loggingInMail = "None";
	private string loggingInName = "None";
	private string loggingInPassword = "None";
	private string loggingInFacebookID = "None";
	
	/// <summary>
	/// Result handlers replace this list with a new one instead of clearing it, so a reference
	/// taken earlier from CurrentHighScores keeps the older entries.
	/// </summary>
	private List<HighScoreSnapshot> currentHighScores = new List<HighScoreSnapshot>();
	/// <summary>
	/// -1 means the user's leaderboard position is unknown; SetCurrentHighScores compares entry
	/// positions against it.
	/// </summary>
	private int currentPosition = -1;
	
	public static bool DefaultCoordinatorCreated{
		get{
			return defaultCoordinator!=null;
		}
	}
	
	/// <summary>
	/// Created lazily on first access; DontDestroyOnLoad keeps the object across scene loads, and
	/// Load fills the profile list from PlayerPrefs before the instance is first returned.
	/// </summary>
	public static UserProfilesCoordinator DefaultCoordinator{
		get{
			if (!DefaultCoordinatorCreated) {
				// Try to load the DefaultController
				defaultCoordinator = SingletonUtility.LoadSingleton <UserProfilesCoordinator>(DefaultCoordinatorName);

				if (defaultCoordinator!=null) {
					DontDestroyOnLoad(defaultCoordinator.gameObject);
					defaultCoordinator.Load();
				}
			}
			return defaultCoordinator;
		}
	}
	
	public List<HighScoreSnapshot> CurrentHighScores{
		get{ return currentHighScores; }
	}
	
	public int UserPosition{
		get{ return currentPosition; }
	}
	
	public UserProfile CurrentUser{
		get {
			// The cache is discarded when it is empty or its mail no longer matches
			// currentUserMail, so changing currentUserMail is enough to switch users. For example,
			// after ResetTempVariables sets the mail to "None", the cached profile no longer
			// matches, the search finds nothing and null is returned and cached.
			if (currentUser == null || string.IsNullOrEmpty(currentUserMail) || currentUser.Mail!=currentUserMail) {
				foreach (UserProfile it in userProfiles) {
					if (it.Mail.Equals(currentUserMail)) {
						return currentUser = it;
					}
				}
				return currentUser = null;
			}
			return currentUser;
		}
		// Sets only the cache; if the assigned profile's Mail differs from currentUserMail, the
		// next read replaces it with the matching stored profile or null.
		set {
			currentUser = value;
		}	
	}
	
	/// <summary>
	/// Fetches the shared controller on first use and keeps it for later calls.
	/// </summary>
	private NetworkServiceController NetworkServiceController{
		get{ 
			if (networkServiceController == null) {
				networkServiceController = NetworkServiceController.SharedController;
			}
			return networkServiceController;
		}
	}
	
	/// <summary>
	/// A missing count reads as 0 and gives an empty list. A profile that fails to deserialize is
	/// skipped, so later profiles move down one index; the next Save rewrites the slots to match
	/// the new indices.
	/// </summary>
	public void Load(){
		userProfiles = new List<UserProfile>();
		
		currentUserMail = PlayerPrefs.GetString("CurrentUserMail", "None");
		int count = PlayerPrefs.GetInt("UserProfilesCount");
		
		for (int i=0; i<count; i++) {
			string serializedProfile = PlayerPrefs.GetString("UserProfile"+i);
			UserProfile profile = UserProfile.Deserialize(serializedProfile);
			if (profile != null) {
				userProfiles.Add(profile);
			}
		}
	}
	
	/// <summary>
	/// Rewrites every slot and the count and clears every Dirty flag. It is required after adding a
	/// profile, because SaveDirtyUsers never updates "UserProfilesCount".
	/// </summary>
	public void Save(){
		PlayerPrefs.SetString("CurrentUserMail", currentUserMail);
		PlayerPrefs.SetInt("UserProfilesCount", userProfiles.Count);
		
		for (int i=0; i<userProfiles.Count; i++) {
			PlayerPrefs.SetString("UserProfile"+i, UserProfile.Serialize(userProfiles[i]));
			userProfiles[i].Dirty = false;
		}
	}

	/// <summary>
	/// Writes only changed profiles into their existing slots; a profile added since the last Save
	/// would be written to a slot that Load doesn't read because the count is stale.
	/// </summary>
	public void SaveDirtyUsers(){
		for (int i=0; i<userProfiles.Count; i++) {
			if (userProfiles[i].Dirty) {
				PlayerPrefs.SetString("UserProfile"+i, UserProfile.Serialize(userProfiles[i]));
				userProfiles[i].Dirty = false;
			}
		}
	}
	
	/// <summary>
	/// Logs in again with a stored profile's saved credentials. A FacebookID of "None" selects the
	/// mail login; any other value selects the Facebook login. Either way the same two callbacks
	/// handle the reply.
	/// </summary>
	public void AutoLoginWithUser( UserProfile user ){
		if (user == null) {
			this.ResetTempVariables();
			this.Notify(AutoLoginFailEvent);
		} else {
			this.loggingInMail = user.Mail;
			this.loggingInName = user.Name;
			this.loggingInPassword = user.Password;
			this.loggingInFacebookID = user.FacebookID;
		
			if ( loggingInFacebookID.Equals("None") ) {
				this.NetworkServiceController.userLogin(loggingInMail, loggingInPassword, AutoLoginSucceded, AutoLoginFailed, true);
			} else {
				this.NetworkServiceController.userFacebookLogin(loggingInFacebookID, loggingInPassword, AutoLoginSucceded, AutoLoginFailed, true);
			}
		}
	}
	
	
	/// <summary>
	/// Success needs result "OK" and a "user_token". The profile must already be stored under
	/// loggingInMail, since only its token is updated and no profile is created here.
	/// </summary>
	public void AutoLoginSucceded( NetworkServiceController NSC ){
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			this.ResetTempVariables();
			this.Notify(AutoLoginFailEvent);
			return;
		}
		
		string respResult = string.Empty;
		string respMessage = string.Empty;
					
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");
		
		string new_user_token = string.Empty;
		bool found_new_token = json.GetField(ref new_user_token, "user_token");
		
		if(!found_result || !respResult.Equals("OK") || !found_new_token)
		{
			bool isErrorMessage = respResult.Equals("ERROR") && found_message;
			string autoLoginResult = AutoLoginFailEvent;
			
			// For an unverified account the registration mail is sent again to loggingInMail; that
			// request's result is not reported because both callbacks are null.
			if( isErrorMessage && respMessage.Equals("MUST_VERIFIED") ){
				autoLoginResult = AutoLoginMustVerifyEvent;
				NetworkServiceController.resendRegistrationEmail(loggingInMail, null, null);
			}
			
			// Here the event is published before ResetTempVariables, so listeners still see the
			// previous current user while handling the failure.
			this.Notify(autoLoginResult);
			this.ResetTempVariables();
			return;
		}
		
		this.currentUserMail = loggingInMail;
		// Setting currentUserMail first makes this lookup resolve the profile for the mail that
		// just logged in.
		if (CurrentUser == null) { 
			this.ResetTempVariables();
			this.Notify(AutoLoginFailEvent);
			return;
		}else{
			CurrentUser.Token = new_user_token;
		}
		this.loggingInMail = "None";
		this.loggingInName = "None";
		
		// Persists the new token and CurrentUserMail so a later Load restores this user.
		this.Save(); 
		this.Notify(AutoLoginSuccessEvent);
	}
	
	
	public void AutoLoginFailed( NetworkServiceController NSC ){
		this.ResetTempVariables();
		
		this.Notify(AutoLoginFailEvent);
	}
	
	
	/// <summary>
	/// The profile only supplies the token; the reply is written to CurrentUser.
	/// </summary>
	public void GetUserInfo (UserProfile profile) {
		if (profile == null) {
			this.ResetTempVariables();
			this.Notify(GetUserInfoFailEvent);
			return;
		}
		NetworkServiceController.getUserInfo(profile.Token, GetUserInfoSucceeded, GetUserInfoFailed);
	}
	
	public void GetUserInfoSucceeded(NetworkServiceController NSC){
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			this.ResetTempVariables();
			this.Notify(GetUserInfoFailEvent);
			return;
		}
		
		
		string respMessage = string.Empty;
		string respResult = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");
		
		if( !found_result ){
			ResetTempVariables();
			Notify( GetUserInfoFailEvent );
			return;
		}
		
		if( !respResult.Equals("OK") ){
			ResetTempVariables();
			Notify( GetUserInfoFailEvent );
			return;
		}
		
		// Each required field missing from the reply ends the handler with GetUserInfoFailEvent,
		// after ResetTempVariables has cleared and saved the login state.
		string userName = string.Empty;
		
		// ERROR, no nickname
		if( json.GetField(ref userName, "nickname") == false ){
			ResetTempVariables();
			Notify( GetUserInfoFailEvent );
			return;
		}
		
		string highScore = string.Empty;
		int userHighScore = 0;
		
		if( json.GetField(ref highScore, "user_highscore") == false ){
			ResetTempVariables();
			Notify( GetUserInfoFailEvent );
			return;
		}
		// A high score that isn't an integer reports GetUserHighScoreNotFoundEvent rather than a
		// GetUserInfo event.
		if(!int.TryParse(highScore, out userHighScore)){
			ResetTempVariables();
			Notify(GetUserHighScoreNotFoundEvent);
			return;
		}
		
		string unlocked = string.Empty;
		
		// ERROR, no unlocked
		if (json.GetField(ref unlocked, "data_qrcode") == false) {
			ResetTempVariables();
			Notify(GetUserInfoFailEvent);
			return;
		}
		
		// Without a current user, the parsed fields are discarded but the success event is still
		// published.
		if (CurrentUser != null) {
			CurrentUser.Name = userName;
			CurrentUser.HighScore = userHighScore;
			// Only "1" counts as unlocked. If the server says locked while the local profile says
			// unlocked, the local unlock is pushed to the server through UnlockExtras; otherwise
			// the server value is taken. For example, server "0" with local true calls
			// UnlockExtras, while server "0" with local false leaves it false.
			bool isUnlocked = unlocked.Equals("1");
			
			if (!isUnlocked && CurrentUser.UnlockedExtra) {
				UnlockExtras(CurrentUser);
			}
			else {
				CurrentUser.UnlockedExtra = isUnlocked;
			}
					
			CurrentUser.Dirty = true;
		}
		
		SaveDirtyUsers();
		
		Notify(GetUserInfoSuccessEvent);
	}
	
	public void GetUserInfoFailed( NetworkServiceController NSC ){
		ResetTempVariables();
		
		Notify( GetUserInfoFailEvent );
	}
	
	/// <summary>
	/// Marks the extras unlocked locally, records ACHIEVEMENT_7 at 100 percent through
	/// SetAchievementStatus (which acts only when there is a current user), and sends the unlocked
	/// flag "1" to the server with null callbacks, so that result is never reported.
	/// </summary>
	public void UnlockExtras( UserProfile profile ){
		if (profile == null) {
			return;
		}
		
		profile.UnlockedExtra = true;
		Achievement unlockedAchievement = new Achievement();
		unlockedAchievement.ID = Achievement.Type.ACHIEVEMENT_7;
		unlockedAchievement.Name = "Master Of Oblivion";
		unlockedAchievement.Percent = 100;
		SetAchievementStatus(unlockedAchievement);
		profile.Dirty = true;
		NetworkServiceController.setUserInfo(profile.Token, "1", null, null);
		SaveDirtyUsers();
	}
	
	/// <summary>
	/// Empty input fails at once with MailRegFailEvent; otherwise the values stay in the loggingIn
	/// fields until the reply arrives, because the callback builds the new profile from them.
	/// </summary>
	public void RegisterWithMail(string email, string password, string nickname, bool conditionAccepted){
		if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(nickname) || string.IsNullOrEmpty(password) ) {
			this.ResetTempVariables();
			this.Notify(MailRegFailEvent);
			return;
		}

		this.loggingInMail = email;
		this.loggingInName = nickname;
		this.loggingInPassword = password;
		NetworkServiceController.registerUser( email, password, nickname, conditionAccepted, RegistrationWithMailSucceeded, RegistrationWithMailFailed );
	}

	public void RegistrationWithMailSucceeded( NetworkServiceController NSC ){
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			this.ResetTempVariables();
			this.Notify(MailRegFailEvent);
			return;
		}

		string respMessage = string.Empty;
		string respResult = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");
		
		if( !found_result ){
			ResetTempVariables();
			this.Notify(MailRegFailEvent);
			return;
		}
		
		// Only an "ERROR" result whose message is exactly one of these two texts gets its own
		// event; any other non-OK reply maps to MailRegFailEvent.
		if( !respResult.Equals("OK") ){
			ResetTempVariables();
			
			if ( respResult.Equals("ERROR") && found_message ){

				if( respMessage.Equals("Email Already in Use") ){
					Notify(MailRegInUseEvent);
					return;
				}
				else if( respMessage.Equals("Nickname Already in Use") ){
					Notify(MailRegNickInUseEvent);
					return;
				}
			}
			
			this.Notify(MailRegFailEvent);
			return;
		}
		
		string user_token = string.Empty;
		
		if( json.GetField(ref user_token, "user_token") == false ){
			ResetTempVariables();
			this.Notify(MailRegFailEvent);
			return;
		}
		
		// The new profile stores the password after NetworkServiceController.EncryptMD5 and uses
		// "None" as its FacebookID, so AutoLoginWithUser will later choose the mail login for it.
		this.currentUserMail = loggingInMail;
		this.userProfiles.Add(new UserProfile(loggingInMail, NetworkServiceController.EncryptMD5(loggingInPassword), loggingInName, user_token, "None"));
		this.loggingInMail = "None";
		this.loggingInName = "None";
		
		// Save, not SaveDirtyUsers, because the profile count grew.
		this.Save(); 
		this.Notify(MailRegSuccessEvent);
	}
	
	public void RegistrationWithMailFailed( NetworkServiceController NSC ){
		ResetTempVariables();
		
		this.Notify(MailRegFailEvent);
	}
	
	
	/// <summary>
	/// Empty input returns without any request or event, so a caller waiting for an event will
	/// receive none.
	/// </summary>
	public void LoginWithMail(string mail, string password){
		if (string.IsNullOrEmpty(mail) || string.IsNullOrEmpty(password) ) {
			return;
		}
		
		this.loggingInMail = mail;
		this.loggingInPassword = password;
		
		this.NetworkServiceController.userLogin(loggingInMail, loggingInPassword, LoginWithMailSucceeded, LoginWithMailFailed, false);
	}
	
	
	public void LoginWithMailSucceeded( NetworkServiceController NSC ){
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			ResetTempVariables();
			Notify(MailLoginFailEvent);
			return;
		}
		
		string respMessage = string.Empty;
		string respResult = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");
		
		if( !found_result ){
			ResetTempVariables();
			Notify(MailLoginFailEvent);
			return;
		}
		
		if( !respResult.Equals("OK") )
		{
			bool isErrorMessage = respResult.Equals("ERROR") && found_message;
			string mailLoginResult = MailLoginFailEvent;
			
			// The two messages differ, so at most one of these checks changes the event; any other
			// non-OK reply stays MailLoginFailEvent.
			if( isErrorMessage && respMessage.Equals("User Not Found") ){
				mailLoginResult = MailLoginWrongUPEvent;
			}

			// handle MUST_VERIFIED
			if ( isErrorMessage && respMessage.Equals("MUST_VERIFIED") ) {
				mailLoginResult = MailLoginMustVerifyEvent;
				NetworkServiceController.resendRegistrationEmail(loggingInMail, null, null);
			}
			
			ResetTempVariables();
			Notify( mailLoginResult );
			return;
		}
		
		string user_token = string.Empty;
		
		if( json.GetField(ref user_token, "user_token") == false ){
			ResetTempVariables();
			Notify(MailLoginFailEvent);
			return;
		}
		
		// A stored profile for this mail gets the new token and password; otherwise a new one is
		// added. loggingInName isn't set by LoginWithMail, so a new profile gets whatever that
		// field holds, "None" unless a registration request set it and has not yet been answered.
		this.currentUserMail = loggingInMail;
		// no stored profile for this mail yet, create a new one
		if (CurrentUser == null) {
			this.userProfiles.Add(new UserProfile(loggingInMail, NetworkServiceController.EncryptMD5(loggingInPassword), loggingInName, user_token, "None"));
		}else{
			CurrentUser.Token = user_token;
			CurrentUser.Password = NetworkServiceController.EncryptMD5(loggingInPassword);
		}
		this.loggingInMail = "None";
		this.loggingInName = "None";
		
		// Save rather than SaveDirtyUsers, since a profile may have been added.
		this.Save(); // Save profiles
		this.Notify(MailLoginSuccessEvent);
	}

	
	public void LoginWithMailFailed( NetworkServiceController NSC ){
		ResetTempVariables();
		
		Notify(MailLoginFailEvent);
	}
	
	/// <summary>
	/// Delegates straight to the network controller; which callbacks, if any, still run after
	/// cancelling is decided there.
	/// </summary>
	public void CancelCurrentRequest(){
		NetworkServiceController.CancelCurrentRequest();
	}
	
	public void RegisterWithFacebook(){
	}
	
	public void RegisterWithFacebookStarted(){
	}
	
	public void RegisterWithFacebookSucceeded( NetworkServiceController NSC ){
	}
	
	public void RegisterWithFacebookFailed( NetworkServiceController NSC ){
	}
	
	public void LoginWithFacebook(){
		LoginWithFacebookConnect();
	}
	
	/// <summary>
	/// Uses loggingInFacebookID and loggingInPassword as they stand; of the methods shown, only
	/// AutoLoginWithUser assigns loggingInFacebookID.
	/// </summary>
	public void LoginWithFacebookStarted(){
		NetworkServiceController.userFacebookLogin(loggingInFacebookID, loggingInPassword, LoginWithFacebookSucceeded, LoginWithFacebookFailed, false);
	}
	
	public void LoginWithFacebookSucceeded( NetworkServiceController NSC ){


	}
	
	public void LoginWithFacebookFailed( NetworkServiceController NSC ){

	}
	
	public void PostWithFacebook(){

	}
	
	public void PostWithFacebookSucceeded(){

	}
	
	public void PostWithFacebookFailed(){

	}
	
	public void InitPlugin(){

	}
	
	public void LoginWithFacebookConnect(){

	}
	
	private void BeginListeningFacebookEvents(){
	}	
	
	private void EndListeningFacebookEvents(){
	}
	
	public void FacebookPublishMessage(string message){

	}

	/// <summary>
	/// Changes no local state; the outcome is reported only through the ResetPWD events.
	/// </summary>
	public void ResetPassword(string email, string newPassword){
		NetworkServiceController.changePassword(email, newPassword, ResetPasswordSucceeded, ResetPasswordFailed);
	}
	
	public void ResetPasswordSucceeded(NetworkServiceController NSC){
		JSONObject json = new JSONObject(NSC.ResponseString);
		
		string respResult = string.Empty;
		string respMessage = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");

		if (!found_result) {
			Notify(ResetPWDFailEvent);
			return;
		}
		
		if (respResult.Equals("OK")) {
			Notify(ResetPWDSuccessEvent);
			return;
		}
		
		// Unlike the other handlers, this doesn't require the result to be "ERROR": any non-OK
		// result whose message is "User Not Found" gives ResetPWDNotFoundEvent.
		bool isErrorMessage = found_message && respMessage.Equals("User Not Found");
		string resetPWDResult = isErrorMessage ? ResetPWDNotFoundEvent : ResetPWDFailEvent;

		Notify(resetPWDResult);
	}
	
	public void ResetPasswordFailed( NetworkServiceController NSC ){
		Notify(ResetPWDFailEvent);
	}
	

	/// <summary>
	/// Saves right away, so "None" becomes the stored CurrentUserMail; any failure path that calls
	/// this also leaves no current user after the next Load.
	/// </summary>
	private void ResetTempVariables(){
		this.currentUserMail = "None";
		this.loggingInMail = "None";
		this.loggingInName = "None";
		this.loggingInPassword = "None";
		Save();
	}

	/// <summary>
	/// The log line in Notify shows no user, because the reset has already cleared currentUserMail.
	/// </summary>
	public void Logout(){
		ResetTempVariables();
		Notify(LogoutEvent);
	}
	
	
	/// <summary>
	/// Scores of zero or less are not sent and produce no event.
	/// </summary>
	public void SetUserScore(UserProfile user){
		if (user == null || user.HighScore <= 0) {
			return;
		}

		NetworkServiceController.setUserScore( user.Token, user.HighScore.ToString(), SetUserScoreSucceeded, SetUserScoreFailed);
	}
	
	public void SetUserScoreSucceeded( NetworkServiceController NSC ){
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			Notify(SetUserScoreFailEvent);
			return;
		}
		
		string respMessage = string.Empty;
		string respResult = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");
		
		if( !found_result || !respResult.Equals("OK") )
		{
			bool isErrorMessage = respResult.Equals("ERROR") && found_message;
			string scoreResult = SetUserScoreFailEvent;
			
			if( isErrorMessage && respMessage.Equals("User Not Found") ){
				scoreResult = SetUserScoreNotFoundEvent;
			}
			
			if ( isErrorMessage && respMessage.Equals("New score <= highscore") ) {
				scoreResult = SetUserScoreNotHighScoreEvent;
			}
			
			Notify( scoreResult );
			return;
		}
		
		// After a score is accepted, the network controller's high_score_updater is called with
		// null callbacks, so its result is not reported.
		NetworkServiceController.high_score_updater(null, null);
		Notify(SetUserScoreSuccessEvent);
	}
	
	public void SetUserScoreFailed( NetworkServiceController NSC ){
		Notify(SetUserScoreFailEvent);
	}
	
	
	/* 
	* Basic query about your best score. Do not use client side cached best score ! Can return a failure -> not a highscore. 
	*
	* Params: user_token*, entries
	*/
	public void GetUserHighScore(int entries = 10){
		// Without a current user nothing is sent and no event is published.
		if (CurrentUser == null) {
			return;
		}
		
		NetworkServiceController.getUserHighscore( CurrentUser.Token, entries, GetUserHighScoreSucceeded, GetUserHighScoreFailed );
	}
	
	
	public void GetUserHighScoreSucceeded( NetworkServiceController NSC ){
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			currentHighScores = new List<HighScoreSnapshot>();
			currentPosition = -1;
			Notify(GetUserHighScoreFailEvent);
			return;
		}
		
		string respResult = string.Empty;
		string respMessage = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");

		if( !found_result ){
			currentHighScores = new List<HighScoreSnapshot>();
			currentPosition = -1;
			Notify(GetUserHighScoreFailEvent);
			return;
		}
		
		if( !respResult.Equals("OK") )
		{
			currentHighScores = new List<HighScoreSnapshot>();
			bool isErrorMessage = respResult.Equals("ERROR") && found_message;
			string scoreResult = GetUserHighScoreFailEvent;
			
			if( isErrorMessage && respMessage.Equals("User Not Found") ){
				scoreResult = GetUserHighScoreNotFoundEvent;
			}
			
			Notify( scoreResult );
			return;
		}
		
		string userPosition = string.Empty;
		string userHighScore = string.Empty;
		
		JSONObject snapshots = json.GetField("highscore_snapshot");
		
		bool found_position = json.GetField(ref userPosition, "user_position");
		bool found_high_score = json.GetField(ref userHighScore, "user_highscore");
		
		if(!found_position || !found_high_score || snapshots == null || !snapshots.IsArray )
		{
			currentHighScores = new List<HighScoreSnapshot>();
			currentPosition = -1;
			Notify(GetUserHighScoreFailEvent);
			return;
		}
		
		// int.TryParse writes 0 on failure, so the position is set back to -1 explicitly. The
		// position must be parsed before SetCurrentHighScores, which compares each entry's
		// position with currentPosition to refresh the current user's name.
		if (!int.TryParse(userPosition, out currentPosition)){
			currentPosition = -1;
			currentHighScores = new List<HighScoreSnapshot>();
			
			Notify(GetUserHighScoreNotFoundEvent);
			return;
		}
	
		
		if ( !SetCurrentHighScores(snapshots) ){
			currentHighScores = new List<HighScoreSnapshot>();
			currentPosition = -1;
			
			Notify(GetUserHighScoreFailEvent);
			return;
		}
		
		
		// An unparsable high score leaves 0, which then overwrites the profile's HighScore.
		long highScore = 0;
		long.TryParse(userHighScore, out highScore);
		
		if (CurrentUser != null) {
			CurrentUser.HighScore = highScore;
			// The profile is only marked dirty here; it is written at the next Save or
			// SaveDirtyUsers.
			CurrentUser.Dirty = true;
		}
		
		Notify(GetUserHighScoreSuccessEvent);
	}
	
	public void GetUserHighScoreFailed( NetworkServiceController NSC ){
		currentHighScores = new List<HighScoreSnapshot>();
		currentPosition = -1;
		
		Notify(GetUserHighScoreFailEvent);
	}
	
	/*
	* Get a subrange of entries from the highscore
	*
	* Params: u_position*, entries*
	*/
	public void GetHighScore(int fromPosition, int entries) {
		// Both numbers are sent as strings; the reply fills currentHighScores through
		// SetCurrentHighScores.
		NetworkServiceController.getHighscore(fromPosition.ToString(), entries.ToString(), GetHighScoreSucceeded, GetHighScoreFailed);
	}
	
	private void GetHighScoreSucceeded( NetworkServiceController NSC ){
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			currentHighScores = new List<HighScoreSnapshot>();
			Notify(GetHighScoreFailEvent);
			return;
		}
		
		string respResult = string.Empty;
		string respMessage = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");
		if( !found_result ){
			currentHighScores = new List<HighScoreSnapshot>();
			Notify(GetHighScoreFailEvent);
			return;
		}
		
		if( !respResult.Equals("OK") )
		{
			currentHighScores = new List<HighScoreSnapshot>();
			
			bool isErrorMessage = respResult.Equals("ERROR") && found_message;
			string scoreResult = GetHighScoreFailEvent;
			
			if( isErrorMessage && respMessage.Equals("User Not Found") ){
				scoreResult = GetHighScoreNotFoundEvent;
			}
			
			Notify( scoreResult );
			return;
		}
		
		string totalUsers = string.Empty;
		
		JSONObject snapshots = json.GetField("highscore_snapshot");
		
		// "tot_positions" must be present for the reply to count, but its value isn't used
		// afterwards.
		bool found_total = json.GetField(ref totalUsers, "tot_positions");
		
		
		if(!found_total || snapshots == null || !snapshots.IsArray )
		{
			currentHighScores = new List<HighScoreSnapshot>();
			
			Notify(GetHighScoreFailEvent);
			return;
		}
		
		// SetCurrentHighScores has already emptied the list when it fails. Its name check uses
		// currentPosition from the last GetUserHighScore reply.
		if ( !SetCurrentHighScores(snapshots) ){
			Notify(GetHighScoreFailEvent);
			return;
		}
		
		Notify(GetHighScoreSuccessEvent);
	}
	
	private void GetHighScoreFailed( NetworkServiceController NSC ){
		currentHighScores = new List<HighScoreSnapshot>();
		
		Notify(GetHighScoreFailEvent);
	}
	
	/// <summary>
	/// Builds a new list from the reply and rejects the whole batch if any single entry is invalid.
	/// For example, entries {user "a", score "50", position "3"} and {score "10", position "4"}
	/// return false with an empty list, because the second has no user.
	/// </summary>
	private bool SetCurrentHighScores( JSONObject highscore_snapshots){
		currentHighScores = new List<HighScoreSnapshot>();
		
		List<JSONObject> jsons = highscore_snapshots.list;
		foreach (JSONObject jsonTmp in jsons){
			HighScoreSnapshot snapshot = new HighScoreSnapshot();
			string userTmp = string.Empty;
			// The -1 defaults make an entry whose score or position stays unfilled fail the
			// negative check below.
			string scoreTmp = "-1";
			string positionTmp = "-1";
			
			jsonTmp.GetField(ref userTmp, "user");
			jsonTmp.GetField(ref scoreTmp, "score");
			jsonTmp.GetField(ref positionTmp, "position");
			
			// Convert.ToInt32 throws FormatException for text that is not an integer, so a
			// non-numeric score or position ends the handler with an exception instead of
			// returning false.
			int score = Convert.ToInt32(scoreTmp);
			int position = Convert.ToInt32(positionTmp);
			
			if (string.IsNullOrEmpty(userTmp) || score < 0 || position < 0) {
				currentHighScores = new List<HighScoreSnapshot>();
				return false;
			}
			
			// The entry at the user's own leaderboard position supplies the current user's name,
			// which is saved straight away.
			if (position == currentPosition && CurrentUser != null) {
				CurrentUser.Name = userTmp;
				CurrentUser.Dirty = true;
				SaveDirtyUsers();
			}
			
			snapshot.UserName = userTmp;
			snapshot.Score = score;
			snapshot.Position = position;
			
			currentHighScores.Add(snapshot);
		}
		return true;
	}
	
	/* 
	* Get every achievement of the user
	*
	* Params: user_token*
	*/
	
	public void GetAchievements(){
		// Requires a current user, since CurrentUser.Token is read before the request. The same
		// handler serves both outcomes, so a failed request is judged by whatever ResponseString
		// then holds.
		NetworkServiceController.getAchievements( CurrentUser.Token, GetAchievementsFinished, GetAchievementsFinished );
	}
	
	public void GetAchievementsFinished( NetworkServiceController NSC ) {
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			Notify(GetAchievFailEvent);
			return;
		}
		
		string respMessage = string.Empty;
		string respResult = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");

		if( !found_result ){
			Notify(GetAchievFailEvent);
			return;
		}
		
		if( !respResult.Equals("OK") )
		{
			bool isErrorMessage = respResult.Equals("ERROR") && found_message;
			string achievResult = GetAchievFailEvent;
			
			if( isErrorMessage && respMessage.Equals("User Not Found") ){
				achievResult = GetAchievNotFoundEvent;
			}
			
			Notify( achievResult );
			return;
		}
		
		JSONObject achievements_json = json.GetField("achievements");
		if (achievements_json == null || !achievements_json.IsArray) {
			Notify(GetAchievFailEvent);
			return;
		}
		
		List<JSONObject> jsons = achievements_json.list;
		if (jsons == null) {
			Notify(GetAchievFailEvent);
			return;
		}
		
		// Unlike the leaderboard, bad entries here are skipped one by one: an entry needs all
		// three fields, an id strictly between Achievement.Type.None and Achievement.Type.Length,
		// and a percent from 0 to 100. For example, a percent of "150" skips only that entry.
		foreach (JSONObject jsonTmp in jsons){
			Achievement achievementTmp = new Achievement();
			string idTmp = string.Empty;
			string nameTmp = string.Empty;
			string percentTmp = string.Empty;
			
			jsonTmp.GetField(ref idTmp, "id");
			jsonTmp.GetField(ref nameTmp, "name");
			jsonTmp.GetField(ref percentTmp, "percent");
			
			if (string.IsNullOrEmpty(idTmp) || string.IsNullOrEmpty(nameTmp) || string.IsNullOrEmpty(percentTmp)) {
				continue;
			}
			
			
			// Convert.ToInt32 throws FormatException on non-numeric id or percent text rather than
			// skipping the entry.
			int id = Convert.ToInt32(idTmp);
			if (id <= (int)Achievement.Type.None || id >= (int)Achievement.Type.Length) {
				continue;
			}
			
			int percent = Convert.ToInt32(percentTmp);
			if (percent < 0 || percent > 100) {
				continue;
			}
			
			achievementTmp.ID = (Achievement.Type)id;
			achievementTmp.Name = nameTmp;
			achievementTmp.Percent = percent;

			CurrentUser.SetAchievementStatus(achievementTmp);
		}
		
		// Runs after every valid entry has been applied to CurrentUser, so AchievementController
		// receives the merged state.
		AchievementController.DefaultController.SetupAchievementStatus(CurrentUser);
		
		// Save achievements to player prefs
		
		SaveDirtyUsers();
		
		Notify( GetAchievSuccessEvent );
	}
	
	
	
	/* 
	* Achievement consistency when profile moves across multiple platforms.
	*
	* Params: user_token*, id*, percent* [0-100]
	*/
	
	public void SetAchievementStatus( Achievement status ){
		// The local profile is updated and saved before the request, so the local status holds
		// even if the server call fails; without a current user nothing happens and no event is
		// published.
		if (CurrentUser == null) {
			return;
		}
		CurrentUser.SetAchievementStatus(status);
		SaveDirtyUsers();
		
		NetworkServiceController.setAchievementStatus( ((int)status.ID).ToString(), status.Percent.ToString(), CurrentUser.Token, SetAchievementStatusSucceeded, SetAchievementStatusFailed );
	}
	
	public void SetAchievementStatusSucceeded( NetworkServiceController NSC ) {
		string response = NSC.ResponseString;
		JSONObject json = new JSONObject(response);
		if(!json)
		{
			Notify(SetAchieStatusFailEvent);
			return;
		}
		
		string respMessage = string.Empty;
		string respResult = string.Empty;
		
		bool found_result = json.GetField(ref respResult, "result");
		bool found_message = json.GetField(ref respMessage, "message");

		if( !found_result ){
			Notify(SetAchieStatusFailEvent);
			return;
		}
		
		if( !respResult.Equals("OK") )
		{
			bool isErrorMessage = respResult.Equals("ERROR") && found_message;
			string achievResult = SetAchieStatusFailEvent;
			
			if( isErrorMessage && respMessage.Equals("User Not Found") ){
				achievResult = SetAchievStatusNotFoundEvent;
			}
			
			Notify( achievResult );
			return;
		}
		
		Notify(SetAchievStatusSuccessEvent);

	}
	
	public void SetAchievementStatusFailed( NetworkServiceController NSC ) {
		Notify(SetAchieStatusFailEvent);
	}
	
	/// <summary>
	/// Every outcome passes through here: the event name is logged with the current user's name, if
	/// any, and published with this coordinator as sender.
	/// </summary>
	private void Notify(string message){
		Debug.Log("[UserProfilesCoordinator] " + message + (CurrentUser == null? string.Empty : ", CurrentUser = " + CurrentUser.Name));
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, message));
	}
}
