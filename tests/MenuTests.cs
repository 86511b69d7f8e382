/*
 * Plays the game's menus end to end by sending typed commands to a GameConsole and checking the
 * text dump of the screen it returns. The constructor resets the game and starts a console, so
 * every test begins on the title screen of a clean state. Play feeds commands in order, failing on
 * any command that prints something, then returns the "screen" output; Register chains the whole
 * sign-up through Play. Tests that need a new session call TestGame.NewRunKeepingNothing or NewRun
 * and must then start a new console before playing on. Account details kept by the web API are
 * checked by reading its saved JSON file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>The menu jobs, played through the host's scene and typed commands.</summary>
public class MenuTests
{
	/// <summary>
	/// Reassigned whenever a test starts a new run or changes the language, so Play always drives
	/// the latest console.
	/// </summary>
	GameConsole console;

	public MenuTests()
	{
		// The game is reset and the API touched before the console starts, so the console opens on
		// that state.
		TestGame.Fresh();
		TestGame.Api();
		console = GameConsole.Start();
	}

	/// <summary>Runs the commands, then returns the screen.</summary>
	string Play(params string[] commands)
	{
		// A command that prints anything, such as an error, fails the test here, and the message
		// carries both the command and its text.
		foreach (string command in commands)
		{
			string output = console.Execute(command);
			Assert.True(output.Length == 0, command + ": " + output);
		}
		// Only the screen after the last command is returned, so callers check the final state of
		// a sequence.
		return console.Execute("screen");
	}

	string Register(string mail, string nick, string password = "secret")
	{
		// Ticks the conditions and chooses agree, then waits one second after the register click
		// so the sign-in can finish before the screen is read; the default password "secret" is
		// what later tests type to log in again.
		return Play("click StartButton", "click RegisterButton", "type EmailField " + mail, "type NicknameField " + nick,
			"type PasswordField " + password, "toggle ConditionsToggle", "toggle AgreeToggle", "click RegisterButton", "wait 1");
	}

	/// <summary>
	/// "N" followed by the first nine hex digits of a new GUID, ten characters in all, so each test
	/// gets a nickname unlikely to clash with accounts saved by earlier tests.
	/// </summary>
	static string Nick() { return "N" + Guid.NewGuid().ToString("N").Substring(0, 9); }

	[Fact]
	public void RegisteringChecksTheFormShowsTheLegalPagesAndSignsIn()
	{
		string mail = TestGame.Mail("menu"), nick = Nick();
		// With only the three fields filled and no toggle set, the register button must still be
		// disabled.
		string form = Play("click StartButton", "click RegisterButton", "type EmailField " + mail, "type NicknameField " + nick, "type PasswordField pw");
		Assert.Contains("button RegisterButton: Register (disabled)", form);
		Assert.Contains("Legal notes", Play("click LegalNotesButton"));
		// After visiting the legal notes and coming back the typed mail is still there, and
		// ticking the conditions plus choosing disagree is enough to enable the button; the
		// trailing "\n" makes sure "(disabled)" no longer follows the label.
		form = Play("click BackButton", "toggle ConditionsToggle", "toggle DisagreeToggle");
		Assert.Contains("field EmailField: " + mail, form);
		Assert.Contains("button RegisterButton: Register\n", form);
		// Toggling agree twice still leaves it on and disagree off, so the pair behaves as a
		// choice of one rather than two free switches.
		form = Play("toggle AgreeToggle", "toggle AgreeToggle");
		Assert.Contains("toggle AgreeToggle: [x]", form);
		Assert.Contains("toggle DisagreeToggle: [ ]", form);
		Assert.Contains("text NameLabel: " + nick, Play("click RegisterButton", "wait 1"));
		// Registering with agree must store consent as true for this mail.
		Assert.True(ConsentAtTheWebApi(mail));
		string declined = TestGame.Mail("declined");
		// Logs out and registers a second account that chose disagree; its stored consent must be
		// false.
		Play("click ProfileButton", "click LogoutButton", "click StartButton", "click RegisterButton", "type EmailField " + declined, "type NicknameField " + Nick(),
			"type PasswordField pw", "toggle ConditionsToggle", "toggle DisagreeToggle", "click RegisterButton", "wait 1");
		Assert.False(ConsentAtTheWebApi(declined));
	}

	/// <summary>The consent the web API stand-in keeps for this account, read from its saved state.</summary>
	static bool ConsentAtTheWebApi(string mail)
	{
		// Single throws when no user or more than one user has this mail, so a duplicated account
		// fails the check as well.
		using (JsonDocument state = JsonDocument.Parse(File.ReadAllText(Path.Combine(PlayerPrefs.Folder, "gameapi.json"))))
			return state.RootElement.GetProperty("Users").EnumerateArray().Single(u => u.GetProperty("Mail").GetString() == mail).GetProperty("Consent").GetBoolean();
	}

	[Fact]
	public void TakenNicknameSendsBackToTheFilledForm()
	{
		string nick = Nick();
		Register(TestGame.Mail("first"), nick);
		// A new run with nothing kept, so the second registration starts signed out.
		TestGame.NewRunKeepingNothing();
		console = GameConsole.Start();
		string mail = TestGame.Mail("second");
		// Same nickname, different mail: the register must be refused with an alert instead of
		// signing in.
		string alert = Register(mail, nick);
		Assert.Contains("nickname is already", alert);
		// Dismissing the alert returns to the form with the mail still filled in.
		Assert.Contains("field EmailField: " + mail, Play("click AlertButton"));
	}

	[Fact]
	public void LoggingInNeedsAValidMailAndTheRightPassword()
	{
		string mail = TestGame.Mail("login"), nick = Nick();
		Register(mail, nick, "right");
		TestGame.NewRunKeepingNothing();
		console = GameConsole.Start();
		// "not-a-mail" keeps Log in disabled even with the right password.
		Assert.Contains("button LoginButton: Log in (disabled)", Play("click StartButton", "click LoginButton", "type EmailField not-a-mail", "type PasswordField right"));
		Assert.Contains("Wrong email or password", Play("type EmailField " + mail, "type PasswordField wrong", "click LoginButton"));
		// Dismissing the wrong-password alert lands on the screen offering the guest choice.
		Assert.Contains("button GuestButton", Play("click AlertButton"));
		Assert.Contains("text NameLabel: " + nick, Play("click LoginButton", "type EmailField " + mail, "type PasswordField right", "click LoginButton", "wait 1"));
	}

	[Fact]
	public void AfterAskingToVerifyTheExitPromptsCancelKeepsTheUser()
	{
		string mail = TestGame.Mail("verify"), nick = Nick();
		Register(mail, nick);
		// The account is marked unverified at the API before the new run, so the login answers
		// with an alert offering to send the confirmation mail.
		TestGame.Api().SetVerified(mail, false);
		TestGame.NewRunKeepingNothing();
		console = GameConsole.Start();
		string alert = Play("click StartButton", "click LoginButton", "type EmailField " + mail, "type PasswordField secret", "click LoginButton");
		Assert.Contains("button AlertButtonOne: Send email", alert);
		Assert.Contains("confirmation email", Play("click AlertButtonOne"));
		// Pressing send must ask the API for exactly one resend.
		Assert.Equal(1, TestGame.Api().ResentMailCount(mail));
		TestGame.Api().SetVerified(mail, true);
		Play("click AlertButton", "click LoginButton", "type EmailField " + mail, "type PasswordField secret", "click LoginButton", "wait 1");
		// Back on the main menu asks before quitting; AlertButtonTwo cancels and the user stays
		// signed in.
		Assert.Contains("Do you really want to quit", Play("back"));
		Assert.Contains("text NameLabel: " + nick, Play("click AlertButtonTwo"));
		Assert.NotNull(UserProfilesCoordinator.DefaultCoordinator.CurrentUser);
	}

	[Fact]
	public void TheStoredUserIsSignedInAtTheNextStart()
	{
		string nick = Nick();
		Register(TestGame.Mail("auto=stored"), nick);
		UserProfile user = UserProfilesCoordinator.DefaultCoordinator.CurrentUser;
		// Two achievements are set and saved, so the next start can prove they were read back in
		// order.
		user.SetAchievementStatus(new Achievement { ID = Achievement.Type.ACHIEVEMENT_1, Name = "One", Percent = 40 });
		user.SetAchievementStatus(new Achievement { ID = Achievement.Type.ACHIEVEMENT_2, Name = "Two", Percent = 100 });
		UserProfilesCoordinator.DefaultCoordinator.SaveDirtyUsers();
		// NewRun keeps the stored user, unlike NewRunKeepingNothing, so tapping start alone signs
		// them in.
		TestGame.NewRun();
		console = GameConsole.Start();
		Assert.Contains("text NameLabel: " + nick, Play("click StartButton", "wait 1"));
		Assert.Equal(new[] { 40, 100 }, UserProfilesCoordinator.DefaultCoordinator.CurrentUser.Achievements.Take(2).Select(a => a.Percent));
	}

	[Fact]
	public void ResetPasswordSetsANewPasswordForAKnownMail()
	{
		string mail = TestGame.Mail("reset"), nick = Nick();
		Register(mail, nick, "old");
		TestGame.NewRunKeepingNothing();
		console = GameConsole.Start();
		// With only the mail typed the reset button stays disabled; typing the new password
		// enables it.
		string form = Play("click StartButton", "click LoginButton", "click ForgotPasswordButton", "type MailField " + mail);
		Assert.Contains("button ResetButton: Reset password (disabled)", form);
		Assert.Contains("confirm your new password", Play("type NewPasswordField new", "click ResetButton"));
		Assert.Contains("text NameLabel: " + nick, Play("click AlertButton", "click LoginButton", "type EmailField " + mail, "type PasswordField new", "click LoginButton", "wait 1"));
		Play("click ProfileButton", "click LogoutButton", "click StartButton", "click LoginButton", "click ForgotPasswordButton");
		// A mail with no account gets the same wrong-email-or-password alert as a bad login.
		Assert.Contains("Wrong email or password", Play("type MailField " + TestGame.Mail("nobody"), "type NewPasswordField new", "click ResetButton"));
	}

	[Fact]
	public void MainMenuShowsTheUserAndOpensTheHomepage()
	{
		string nick = Nick();
		string menu = Register(TestGame.Mail("main"), nick);
		Assert.Contains("text NameLabel: " + nick, menu);
		Assert.Contains("text RankLabel: Rank: Unranked", menu);
		// A new user has no rank and a zero high score, shown in three dot-separated groups.
		Assert.Contains("text HighScoreLabel: 000.000.000", menu);
		StringWriter output = new StringWriter();
		// Console.Out is swapped to capture what opening the homepage writes, and restored in
		// finally so later tests print normally even if Play throws.
		TextWriter was = Console.Out;
		Console.SetOut(output);
		try { Play("click HomepageButton"); }
		finally { Console.SetOut(was); }
		Assert.Contains("[OpenURL] http://www.themepark.example/en", output.ToString());
	}

	[Fact]
	public void ProfileShowsProgressAndLogsOut()
	{
		Register(TestGame.Mail("profile"), Nick());
		// The test expects XP 1500 to show as 0500 of 1000 toward the next rank and a half-full
		// bar.
		UserProfilesCoordinator.DefaultCoordinator.CurrentUser.XP = 1500;
		string profile = Play("click ProfileButton");
		Assert.Contains("text XPLabel: 1500", profile);
		Assert.Contains("text RankProgressLabel: 0500/1000", profile);
		Assert.Contains("bar RankProgressBar: 50%", profile);
		Assert.Contains("button StartButton", Play("click LogoutButton"));
		// Logging out clears the current user; start then offers the guest choice again.
		Assert.Null(UserProfilesCoordinator.DefaultCoordinator.CurrentUser);
		Assert.Contains("button GuestButton", Play("click StartButton"));
	}

	[Fact]
	public void LeaderboardShowsTheUsersPlaceThenTheTopTen()
	{
		string nick = Nick();
		Register(TestGame.Mail("board"), nick);
		UserProfilesCoordinator profiles = UserProfilesCoordinator.DefaultCoordinator;
		// One achievement at 100 percent gives one unlocked out of seven.
		profiles.SetAchievementStatus(new Achievement { ID = Achievement.Type.ACHIEVEMENT_3, Name = "Three", Percent = 100 });
		Assert.Contains("text AchievementsLabel: Achievements unlocked: 1/7", Play("click LeaderboardButton"));
		// Each achievement item's first image has _EffectAmount 0 when complete and 1 otherwise.
		foreach (UIAchievementItem item in UnityEngine.Object.FindObjectsOfType(typeof(UIAchievementItem)))
			Assert.Equal(item.Achievement.Percent == 100 ? 0f : 1f, item.GetComponentsInChildren<UnityEngine.UI.Image>()[0].material.GetFloat("_EffectAmount"));
		// A high score of 1 is submitted and the engine runs 0.1 s so the submission can land
		// before the board is reopened.
		profiles.CurrentUser.HighScore = 1;
		profiles.SetUserScore(profiles.CurrentUser);
		Engine.Run(0.1f);
		// Leaving and reopening the board reloads it; by default it shows the user's own place and
		// offers Top 10.
		string mine = Play("click HomeButton", "click LeaderboardButton");
		Assert.True(mine.Contains("text Username: " + nick), mine);
		Assert.Contains("button ModeButton: Top 10", mine);
		// Switching mode lists the top entries from position 1 and the button flips to My
		// position.
		string top = Play("click ModeButton");
		Assert.Contains("text Position: 1\n", top);
		Assert.Contains("button ModeButton: My position", top);
	}

	[Fact]
	public void UnlockingAsksToSignInFirstAndRefusesAWrongCode()
	{
		string mail = TestGame.Mail("qr"), nick = Nick();
		Register(mail, nick);
		TestGame.NewRunKeepingNothing();
		console = GameConsole.Start();
		// Unlocking while signed out asks to log in first; logging in from that prompt leads to
		// the screen with the action button.
		Assert.Contains("Log in to unlock the extras", Play("click StartButton", "click UnlockButton"));
		string tutorial = Play("type EmailField " + mail, "type PasswordField secret", "click LoginButton", "wait 1");
		Assert.Contains("button ActionButton", tutorial);
		// Scanning a code that does not match is refused, and the user's UnlockedExtra flag stays
		// false.
		Assert.Contains("does not unlock any content", Play("click ActionButton", "scan SOMETHING ELSE"));
		Assert.False(UserProfilesCoordinator.DefaultCoordinator.CurrentUser.UnlockedExtra);
	}

	[Fact]
	public void UnlockedUsersChooseTheirMode()
	{
		Register(TestGame.Mail("unlocked"), Nick());
		// UnlockedExtra is set directly, then the menu is left and reopened so it rebuilds with
		// the mode choice instead of the unlock button.
		UserProfilesCoordinator.DefaultCoordinator.CurrentUser.UnlockedExtra = true;
		string menu = Play("click ProfileButton", "click HomeButton");
		Assert.Contains("button ShooterButton", menu);
		Assert.DoesNotContain("button UnlockButton", menu);
	}

	[Fact]
	public void BackQuitsFromTheTitleAndAsksElsewhere()
	{
		// Back on the screen after start asks before quitting; AlertButtonTwo cancels and no quit
		// is requested.
		Assert.Contains("Do you really want to quit", Play("click StartButton", "back"));
		Assert.Contains("button GuestButton", Play("click AlertButtonTwo"));
		Assert.False(Engine.QuitRequested);
		// Back again, then AlertButtonOne confirms and the quit is requested.
		Play("back", "click AlertButtonOne");
		Assert.True(Engine.QuitRequested);
		console = GameConsole.Start();
		Play("back");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ItalianSystemsGetItalianTexts()
	{
		// LANGUAGE is set before the console starts so its texts load in Italian, and cleared in
		// finally so other tests get the default language.
		Environment.SetEnvironmentVariable("LANGUAGE", "it_IT");
		try
		{
			console = GameConsole.Start();
			// Play with no commands just returns the current screen.
			Assert.Contains("button StartButton: Tocca per iniziare", Play());
			Assert.Contains("button GuestButton: Gioca come ospite", Play("click StartButton"));
		}
		finally { Environment.SetEnvironmentVariable("LANGUAGE", null); }
	}
}
