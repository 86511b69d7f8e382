/*
 * Holds compile-time string constants grouped into nested static classes: JSON field names and
 * expected field values, localization keys for titles, popups and QR code screens, and names for
 * stored user profile fields. Each member is const, so its value is copied into every caller at
 * compile time. A changed value therefore only reaches code that is rebuilt against it.
 */
using UnityEngine;

public static class Constants {

	public const string FacebookPassword = "<FACEBOOK_PASSWORD>";
	public const string QRCodeUnlockContent = "!oblivion2015#";

	public const string InfoTitleLocalizationKey = "informativa_title";
	public const string InfoTextLocalizationKey = "informativa";
	public const string LegalNotesTitleLocalizationKey = "note_legali_title";
	public const string LegalNotesTextLocalizationKey = "note_legali";

	/// <summary>
	/// Ends in an underscore so that a suffix can be appended directly; appending 3 gives
	/// profile_rank_3.
	/// </summary>
	public const string ProfileRankLocPrefix = "profile_rank_";

	/// <summary>
	/// Names of JSON fields. The nested Achievement and HighScore classes hold a second set of
	/// names kept apart from the top-level ones, so a short name such as id or user stays scoped to
	/// its own group.
	/// </summary>
	public static class JSONFieldKeys {
		public const string result = "result";		
		public const string user_token = "user_token";
		public const string message = "message";
		public const string user_highscore = "user_highscore";
		public const string user_position = "user_position";
		public const string highscore_snapshot = "highscore_snapshot";
		public const string tot_positions = "tot_positions";
		public const string achievements = "achievements";
		public const string nickname = "nickname";
		public const string data_qrcode = "data_qrcode";

		public static class Achievement {
			public const string id = "id";
			public const string name = "name";
			public const string percent = "percent";
		}
		
		public static class HighScore {
			public const string user = "user";
			public const string score = "score";
			public const string position = "position";
		}				
	}
	
	/// <summary>
	/// Literal field values, some of them whole human-readable messages. A default string
	/// comparison against them is case-sensitive and counts every space, so each must match the
	/// received text exactly.
	/// </summary>
	public static class JSONFieldValue {
		public const string OK = "OK";
		public const string ERROR = "ERROR";
		public const string AlreadyInUse = "Email Already in Use";
		public const string NickInUse = "Nickname Already in Use";
		public const string InvalidMail = "Invalid email address";
		public const string Expired = "GOTO_LOGIN";
		public const string NotFound = "User Not Found";
		public const string MustVerify = "MUST_VERIFIED";
		public const string NotHighScore = "New score <= highscore";
		/// <summary>
		/// Held as the string "1", not a number, so it only equals a text value of one character.
		/// </summary>
		public const string ExtraUnlocked = "1";
	}
	
	
	/// <summary>
	/// Every value here is a lower snake case lookup key, not the wording shown to the user.
	/// </summary>
	public static class PopupLocKeys {
		public const string Working = "popup_working";
		public const string Cancel = "popup_cancel";
		public const string Error = "popup_title_error";
		public const string GoBack = "popup_button_goback";
		public const string ConfirmMail = "popup_button_confirm";
		public const string ConfirmationMailSent = "popup_confirmationsent";
		public const string ExitPrompt = "popup_exit_prompt";
		public const string ExitPromptMsg = "popup_exit_prompt_msg";
		public const string OK = "popup_ok";
		
		public static class ErrorMSG {
			public const string Generic = "popup_error_generic";
			public const string InvalidMail = "popup_error_invalid_mail";			
			public const string InvalidNick = "popup_error_nickname_used";
			public const string InvalidUser = "popup_error_invalid_user";
			public const string ValidateMail = "popup_error_validate_mail";
		}
		
		public static class QRCode {
			public const string Scan = "qrcode_tutorial_button";
			public const string ContinueMission = "qrcode_success_button";
			public const string TutorialTitle = "qrcode_tutorial_title";
			public const string TutorialText = "qrcode_tutorial_text";
			public const string SuccessTitle = "qrcode_success_title";
			public const string SuccessText = "qrcode_success_text";
			public const string FailureTitle = "qrcode_failure_title";
			public const string FailureText = "qrcode_failure_text";
			public const string Info1 = "qrcode_info1";
			public const string Info2 = "qrcode_info2";
			public const string Info3 = "qrcode_info3";
			public const string Info4 = "qrcode_info4";
		}
	}
	
	/// <summary>
	/// Names for the profile store itself and its count; the per-field names inside a profile are
	/// in UserProfileValues below.
	/// </summary>
	public static class UserProfileKeys {
		public const string UserProfile = "UserProfile";
		public const string UserProfilesCount = "UserProfilesCount";
		public const string CurrentUserMail = "CurrentUserMail";
	}
	
	public static class UserProfileValues {
		public const string None = "None";
		public const string Token = "Token";
		public const string Mail = "Mail";
		public const string Password = "Password";
		public const string Name = "Name";
		public const string FacebookID = "FacebookID";
		public const string HighScore = "HighScore";
		public const string Achievements = "Achievements";
		public const string XP = "XP";
		public const string Rank = "Rank";
		public const string UnlockedExtra = "UnlockedExtra";
		
		/// <summary>
		/// Prefixed with achievement_ so these names cannot collide with the top-level Name field
		/// of UserProfileValues.
		/// </summary>
		public static class Achievement {
			public const string ID = "achievement_ID";
			public const string Name = "achievement_Name";
			public const string Percent = "achievement_Percent";
		}
	}
}
