/*
 * Sends form requests to a fixed API base URL, with one public method per endpoint, and reports
 * back through caller-supplied delegates. Each method builds a form, starts a WWW request and
 * hands it to PostCoroutine. PostCoroutine waits for completion, stores the trimmed response text
 * in responseString, then calls the success or failure delegate with this controller. All requests
 * share responseString and the userCanceled flag, so a delegate should read ResponseString at the
 * moment it is called. Passwords are posted as MD5 hex digests produced by EncryptMD5.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using System.Collections;

public class NetworkServiceController : MonoBehaviour
{
	/// <summary>
	/// Completion callbacks receive the controller itself, and the handler reads ResponseString
	/// from it.
	/// </summary>
	public delegate void ConnectionDelegate(NetworkServiceController networkServiceController);
	
	private const string DefaulControllerName = "Default Network Service Controller";
	
	const string baseUrl = "https://api.arcadegame.example/API/";
	
	private static NetworkServiceController sharedController;
	
	private string responseString;
	
	private bool userCanceled;
	
	public static bool SharedControllerCreated
	{
		get { return sharedController != null; }
	}
	
	public static NetworkServiceController SharedController
	{
		get
		{
			// Loaded once by name on first access and reused after that.
			if (!SharedControllerCreated) 
				sharedController = SingletonUtility.LoadSingleton<NetworkServiceController>(DefaulControllerName);
			return sharedController;
		}
	}
	
	public string ResponseString
	{
		get { return responseString; }
	}
	
	#region Response (Get/Post) corruption solver
	/// <summary>
	/// Trims surrounding noise from a response. Text before the first "{" and after the last "}" is
	/// dropped; when there are no braces, everything before the first "ERROR" is dropped. For
	/// example, "xx{a}yy" gives endingCurly 5 and length 7, so Remove leaves "xx{a}" and
	/// Substring(2) returns "{a}". Text with neither marker is returned unchanged.
	/// </summary>
	private string ResponseCleaner(string dirtyString)
	{
        if ( dirtyString.Contains("{") && dirtyString.Contains("}") )
        { 
            int openingCurly = dirtyString.IndexOf("{");
            int endingCurly = (dirtyString.LastIndexOf("}") + 1);
            if (endingCurly < dirtyString.Length)
                dirtyString = dirtyString.Remove(endingCurly);
            dirtyString = dirtyString.Substring(openingCurly);
        }            
        else if (dirtyString.Contains("ERROR"))
        { 
            int errorStart = dirtyString.IndexOf("ERROR");
            dirtyString = dirtyString.Substring(errorStart);
        }
		return dirtyString;
	}
	#endregion
	
	private IEnumerator PostCoroutine(WWW www, ConnectionDelegate successDelegate, ConnectionDelegate failureDelegate)
	{
		// This runs synchronously inside StartCoroutine, so a cancel flag left from an earlier
		// request is cleared before this one starts waiting.
		userCanceled = false;
		yield return www;
		
		// A transport error skips cleaning, so responseString still holds the previous request's
		// value when the failure delegate runs.
		if ( www.error != null )
		{
			ConnectionFinished(failureDelegate);
			yield break;
		}
		
		responseString = ResponseCleaner(www.text);
		
		Debug.Log ("-------------------------------------------------------------------");
		Debug.Log ("[PostCoroutine]: ---> www.url = " + www.url);
		Debug.Log ("[PostCoroutine]: ---> www.text = " + www.text);
		Debug.Log ("[PostCoroutine]: ---> responseString = " + responseString);
		Debug.Log ("-------------------------------------------------------------------");
		
		ConnectionFinished(successDelegate);
	}
	
	private void ConnectionFinished(ConnectionDelegate completionDelegate)
	{
		// The delegate is skipped when it is null or when a cancel has been flagged, and the flag
		// is cleared afterwards either way.
		if (completionDelegate != null && !userCanceled)
			completionDelegate(this);
		
		userCanceled = false;
	}
	
	public void registerUser(string email, string password, string nickname, bool conditions, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string      url	= 	baseUrl + "registerUser";
		// Uses the two-letter system-language code from AppManager, which also creates that
		// manager if it does not exist yet.
		string		lan	=	AppManager.DefaultManager.GetCurrentLanguage();
		
		WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("password", EncryptMD5(password));
        form.AddField("nickname", nickname);
		// Consent is sent as the integer 1 or 0 rather than as a boolean word.
		form.AddField("privacy_consenso", ((conditions)? 1 : 0));
        form.AddField("language", lan);
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void registerFacebookUser(string email, string password, string nickname, string facebook_id, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{ 
		string      url	= 	baseUrl + "registerFacebookUser";
		string		lan	=	AppManager.DefaultManager.GetCurrentLanguage();
		
		WWWForm form = new WWWForm();
		form.AddField("email", email);
		form.AddField("facebook_id", facebook_id);
		form.AddField("password", EncryptMD5(password));
		form.AddField("nickname", nickname);
		form.AddField("language", lan);
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void resendRegistrationEmail(string email, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string url = baseUrl + "resendRegistrationEmail";
		
		WWWForm form = new WWWForm();
		form.AddField("email", email);		
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
			
	public void userLogin(string email, string password, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null, bool autoLogin = false)
	{
		string url 	= 	baseUrl + "userLogin";
		
		WWWForm form = new WWWForm();
		form.AddField("email", email);
		// With autoLogin, the password string is posted as given. Otherwise it is first turned
		// into its MD5 hex digest, so an already hashed value needs autoLogin to avoid being
		// hashed twice.
		form.AddField("password", ((autoLogin)? password : EncryptMD5(password)));
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void userFacebookLogin(string fbID, string password, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null, bool autoLogin = false)
	{
		// Posts to the same userLogin endpoint as userLogin, but identifies the user by the
		// external ID field instead of by email.
		string url = baseUrl + "userLogin";  
		
		WWWForm form = new WWWForm();
		form.AddField("facebook_id", fbID);
		form.AddField("password", ((autoLogin)? password : EncryptMD5(password)));
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void setUserScore(string user_token, string score, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string      url	= baseUrl + "setUserScore";  
		
		WWWForm form = new WWWForm();
		form.AddField("user_token", user_token);
		form.AddField("score", score);
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void getUserHighscore(string user_token, int highscore_entries, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string      url		= baseUrl + "getUserHighscore";
		
		WWWForm form = new WWWForm();
		form.AddField("user_token", user_token);
		// Uses the integer AddField overload, while other numeric values here, such as score and
		// position, are passed in as strings.
		form.AddField("highscore_entries", highscore_entries);
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void getAchievements(string user_token, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string url 		= baseUrl+"getAchievements";
		WWWForm form = new WWWForm();
		form.AddField("user_token", user_token);
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
    }
	
	public void getHighscore(string position, string entries, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string url 		= baseUrl + "getHighscore";
		WWWForm form = new WWWForm();
		form.AddField("position", position);
		form.AddField("entries", entries);
		WWW www = new WWW(url,  form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
    }	

	public void setAchievementStatus(string achievement_id, string achievement_status, string user_token, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string url = baseUrl + "setAchievementStatus";
		WWWForm form = new WWWForm();
		form.AddField("achievement_id", achievement_id);
		form.AddField("achievement_status", achievement_status);
		form.AddField("user_token", user_token);
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void high_score_updater(ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string url = baseUrl + "scripts/high_score_updater.php";
		
		
		// No form is given, so this request is a plain GET. It still goes through PostCoroutine
		// for cleaning and callbacks.
		WWW www = new WWW(url);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void changePassword(string email, string password, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string url 		= baseUrl + "changePassword";
		WWWForm form = new WWWForm();
		form.AddField("email", email);
		form.AddField("password", EncryptMD5(password));
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void getUserInfo(string user_token, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string url = baseUrl + "getUserInfo";
		
		WWWForm form = new WWWForm();
		form.AddField("user_token", user_token);
		WWW www 	 = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void setUserInfo(string user_token, string data_qrcode, ConnectionDelegate successDelegate = null, ConnectionDelegate failureDelegate = null)
	{
		string url = baseUrl + "setUserInfo";
		
		WWWForm form = new WWWForm();
		form.AddField("user_token", user_token);
		form.AddField("data_qrcode", data_qrcode);
		WWW www = new WWW(url, form.data);
		StartCoroutine(PostCoroutine(www, successDelegate, failureDelegate));
	}
	
	public void CancelCurrentRequest()
	{
		// StopAllCoroutines ends every request this controller is waiting on, not only the latest,
		// and none of their delegates run. The flag stays set until the next request's
		// PostCoroutine clears it.
		userCanceled = true;
		StopAllCoroutines();
	}
	
	public static string EncryptMD5(string input)
	{
       	// Hashes the UTF-8 bytes of input and writes each of the 16 result bytes as two lowercase
       	// hex digits, giving 32 characters. The per-byte PadLeft supplies the leading zero, so
       	// byte 0x0a becomes "a" and then "0a".
       	UTF8Encoding enc = new UTF8Encoding();
       	byte[] data = enc.GetBytes(input);
       	MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
       	byte[] result = md5.ComputeHash(data);
       	string hex = String.Empty;
       	for( int i = 0; i < result.Length; i++) {
         	hex += Convert.ToString(result[i],16).PadLeft(2,'0');
       	}
       	return hex.PadLeft(32,'0');
    }
}
