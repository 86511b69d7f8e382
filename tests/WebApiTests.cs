using System.Linq;
using UnityEngine;
using Xunit;
using Coordinator = UserProfilesCoordinator;

/// <summary>The game's profile code against the web API stand-in over loopback.</summary>
public class WebApiTests
{
	readonly Coordinator profiles;
	readonly Probe probe;

	public WebApiTests()
	{
		// Fresh must come first: it deletes the data folder and resets the engine, so objects made
		// before it would be lost.
		TestGame.Fresh();
		profiles = TestGame.Services();
		probe = Probe.Listen(Coordinator.MailRegSuccessEvent, Coordinator.MailRegFailEvent, Coordinator.MailRegInUseEvent, Coordinator.MailRegNickInUseEvent,
			Coordinator.MailLoginSuccessEvent, Coordinator.MailLoginFailEvent, Coordinator.MailLoginWrongUPEvent, Coordinator.MailLoginMustVerifyEvent,
			Coordinator.GetUserInfoSuccessEvent, Coordinator.SetUserScoreSuccessEvent, Coordinator.GetUserHighScoreSuccessEvent, Coordinator.GetHighScoreSuccessEvent,
			Coordinator.SetAchievStatusSuccessEvent, Coordinator.GetAchievSuccessEvent, Coordinator.ResetPWDSuccessEvent, Coordinator.ResetPWDNotFoundEvent);
	}

	[Fact]
	public void RegistrationSucceedsOnceForAMailAndANickname()
	{
		string mail = TestGame.Mail("reg"), nick = "Nick" + mail.Substring(4, 8);
		Assert.Equal(Coordinator.MailRegSuccessEvent, probe.Run(() => profiles.RegisterWithMail(mail, "pw", nick, true)));
		Assert.Equal(mail, profiles.CurrentUser.Mail);
		Assert.False(string.IsNullOrEmpty(profiles.CurrentUser.Token));
		// The same mail with a new nickname is refused as a mail in use. The next line uses a new
		// mail with the old nickname, which is refused as a nickname in use.
		Assert.Equal(Coordinator.MailRegInUseEvent, probe.Run(() => profiles.RegisterWithMail(mail, "pw", nick + "x", true)));
		Assert.Equal(Coordinator.MailRegNickInUseEvent, probe.Run(() => profiles.RegisterWithMail(TestGame.Mail("other"), "pw", nick, true)));
	}

	[Fact]
	public void MailLoginKnowsUsersAndAsksTheUnverifiedToVerify()
	{
		string mail = TestGame.Mail("login"), unverified = TestGame.Mail("unverified");
		probe.Run(() => profiles.RegisterWithMail(mail, "pw", "L" + mail.Substring(6, 8), true));
		// The offset 11 skips "unverified-", just as 6 skips "login-" on the line above.
		probe.Run(() => profiles.RegisterWithMail(unverified, "pw", "U" + unverified.Substring(11, 8), true));
		Assert.Equal(Coordinator.MailLoginSuccessEvent, probe.Run(() => profiles.LoginWithMail(mail, "pw")));
		Assert.Equal(mail, profiles.CurrentUser.Mail);
		Assert.Equal(Coordinator.MailLoginWrongUPEvent, probe.Run(() => profiles.LoginWithMail(mail, "wrong")));
		// An unknown mail gets the same wrong-user-or-password event as a wrong password.
		Assert.Equal(Coordinator.MailLoginWrongUPEvent, probe.Run(() => profiles.LoginWithMail(TestGame.Mail("nobody"), "pw")));
		// The account is marked unverified only after it is registered. Login must then ask for
		// verification and resend the mail exactly once.
		TestGame.Api().SetVerified(unverified, false);
		Assert.Equal(Coordinator.MailLoginMustVerifyEvent, probe.Run(() => profiles.LoginWithMail(unverified, "pw")));
		Assert.Equal(1, TestGame.Api().ResentMailCount(unverified));
	}

	[Fact]
	public void InfoScoresAndAchievementsComeBackFromTheServer()
	{
		string rival = TestGame.Mail("rival"), mail = TestGame.Mail("scorer");
		probe.Run(() => profiles.RegisterWithMail(rival, "pw", "R" + rival.Substring(6, 8), true));
		// The rival registers first and posts 900000000, so the scorer registered next becomes the
		// current user.
		profiles.CurrentUser.HighScore = 900000000;
		Assert.Equal(Coordinator.SetUserScoreSuccessEvent, probe.Run(() => profiles.SetUserScore(profiles.CurrentUser)));
		string nick = "S" + mail.Substring(7, 8);
		probe.Run(() => profiles.RegisterWithMail(mail, "pw", nick, true));

		// The local name is overwritten so that the assertion below shows the name really came
		// from the server.
		profiles.CurrentUser.Name = "stale";
		Assert.Equal(Coordinator.GetUserInfoSuccessEvent, probe.Run(() => profiles.GetUserInfo(profiles.CurrentUser)));
		Assert.Equal(nick, profiles.CurrentUser.Name);

		// This is one below the rival's score, so the scorer must rank directly after the rival.
		profiles.CurrentUser.HighScore = 899999999;
		Assert.Equal(Coordinator.SetUserScoreSuccessEvent, probe.Run(() => profiles.SetUserScore(profiles.CurrentUser)));
		Assert.Equal(Coordinator.GetUserHighScoreSuccessEvent, probe.Run(() => profiles.GetUserHighScore(10)));
		HighScoreSnapshot mine = profiles.CurrentHighScores.Single(s => s.UserName == nick);
		HighScoreSnapshot theirs = profiles.CurrentHighScores.Single(s => s.Score == 900000000);
		Assert.Equal(profiles.UserPosition, mine.Position);
		Assert.Equal(theirs.Position + 1, mine.Position);

		Achievement earned = new Achievement { ID = Achievement.Type.ACHIEVEMENT_3, Name = "Three", Percent = 100 };
		Assert.Equal(Coordinator.SetAchievStatusSuccessEvent, probe.Run(() => profiles.SetAchievementStatus(earned)));
		// The second Fresh clears local data but not the shared server. Achievements seen after
		// this can only have come from the server.
		TestGame.Fresh();
		Coordinator again = TestGame.Services();
		Probe next = Probe.Listen(Coordinator.MailLoginSuccessEvent, Coordinator.GetAchievSuccessEvent);
		next.Run(() => again.LoginWithMail(mail, "pw"));
		// Logging in alone does not load achievements; the explicit fetch below does.
		Assert.Empty(again.CurrentUser.Achievements);
		Assert.Equal(Coordinator.GetAchievSuccessEvent, next.Run(() => again.GetAchievements()));
		Assert.Equal(100, again.CurrentUser.GetAchievementStatus(earned).Percent);
		// A second fetch must not add a duplicate entry.
		next.Run(() => again.GetAchievements());
		Assert.Single(again.CurrentUser.Achievements);
	}

	[Fact]
	public void NoAnswerReachesACancelledRequestOrALoggedOutUser()
	{
		string mail = TestGame.Mail("stale");
		probe.Run(() => profiles.RegisterWithMail(mail, "pw", "T" + mail.Substring(6, 8), true));
		profiles.CurrentUser.HighScore = 7;
		probe.Run(() => profiles.SetUserScore(profiles.CurrentUser));
		probe.Run(() => profiles.GetUserHighScore(10));
		int position = profiles.UserPosition;
		profiles.Logout();
		// Even after logout, reading the table at position - 1 must raise only the general
		// high-score event.
		Assert.Equal(Coordinator.GetHighScoreSuccessEvent, probe.Run(() => profiles.GetHighScore(position - 1, 10)));
		Assert.Equal(Coordinator.GetHighScoreSuccessEvent, probe.Run(() =>
		{
			// The login is cancelled before any answer comes, so only the high-score event may
			// arrive within the run.
			profiles.LoginWithMail(mail, "pw");
			profiles.CancelCurrentRequest();
			profiles.GetHighScore(0, 10);
		}));
	}

	[Fact]
	public void PasswordResetChangesTheKnownUsersPassword()
	{
		string mail = TestGame.Mail("reset");
		probe.Run(() => profiles.RegisterWithMail(mail, "old", "P" + mail.Substring(6, 8), true));
		Assert.Equal(Coordinator.ResetPWDSuccessEvent, probe.Run(() => profiles.ResetPassword(mail, "new")));
		Assert.Equal(Coordinator.MailLoginWrongUPEvent, probe.Run(() => profiles.LoginWithMail(mail, "old")));
		Assert.Equal(Coordinator.MailLoginSuccessEvent, probe.Run(() => profiles.LoginWithMail(mail, "new")));
		Assert.Equal(Coordinator.ResetPWDNotFoundEvent, probe.Run(() => profiles.ResetPassword(TestGame.Mail("nobody"), "new")));
	}

	[Fact]
	public void AStoredUserSignsInAutomaticallyAgainstANewServerOnTheSameFolder()
	{
		string nick = "A" + System.Guid.NewGuid().ToString("N").Substring(0, 9);
		using (GameApiServer first = new GameApiServer(0))
		{
			first.Start();
			System.Environment.SetEnvironmentVariable("ARCADE_API_URL", first.BaseUrl);
			GameConsole console = GameConsole.Start();
			foreach (string command in new[] { "click StartButton", "click RegisterButton", "type EmailField " + TestGame.Mail("kept"), "type NicknameField " + nick,
				"type PasswordField pw", "toggle ConditionsToggle", "toggle AgreeToggle", "click RegisterButton", "wait 1" })
				console.Execute(command);
		}
		using (GameApiServer next = new GameApiServer(0))
		{
			next.Start();
			System.Environment.SetEnvironmentVariable("ARCADE_API_URL", next.BaseUrl);
			// NewRun keeps the saved data from the registration. The stored user must sign in on
			// Start without typing anything, and its nickname must appear on screen.
			TestGame.NewRun();
			GameConsole console = GameConsole.Start();
			console.Execute("click StartButton");
			console.Execute("wait 1");
			Assert.Contains("text NameLabel: " + nick, console.Execute("screen"));
		}
	}
}
