using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PathologicalGames;
using UnityEngine;
using Xunit;

/// <summary>Survival, played from the menu through the host's scenes and typed commands.</summary>
public class GameplayTests
{
	/// <summary>
	/// Names of the notifications a minigame publishes when it is solved or failed, recorded by
	/// Probe.Listen.
	/// </summary>
	const string Completed = "MinigameCompleted", Failed = "MinigameFailed";
	/// <summary>
	/// Reassigned whenever a test starts a new run of the host.
	/// </summary>
	GameConsole console;

	public GameplayTests()
	{
		TestGame.Fresh();
		TestGame.Api();
		// A fixed seed makes the minigames and entities that the tests meet repeat from one run to
		// the next.
		UnityEngine.Random.InitState(5);
		console = GameConsole.Start();
	}

	static ShieldController Shield { get { return GameplayController.SharedInstance.ShieldController; } }
	static ScoreController Score { get { return GameplayController.SharedInstance.ScoreController; } }

	[Fact]
	public void GuestPlayShowsTheDemoAndSkipLeadsToSetup()
	{
		Play("click StartButton", "click GuestButton");
		string demo = Until("button SkipButton");
		// The whole screen is the failure message, so a failure shows what was displayed.
		Assert.True(demo.Contains("text Caption: Shield: its colour decides"), demo);
		Assert.Equal(AppManager.GameModes.Survival, AppManager.DefaultManager.CurrentGameMode);
		Assert.True(AppManager.DefaultManager.PlayingAsGuest);
		Play("click SkipButton");
		Assert.Contains("button QTEButton: Ring", Until("text Instructions: Tap when the ring is inside the target"));
	}

	[Fact]
	public void HittingTheRingChargesTheShieldAndTheBlackHoleLeadsIntoFlight()
	{
		ToSetup();
		Probe results = Probe.Listen(Completed, Failed);
		// A scale between 0.8 and 1.1 lies outside HitRing's 0.47 to 0.66 window, so the click
		// below is a miss.
		Until(s => Ring(s) > 0.8f && Ring(s) < 1.1f, 10f);
		// The miss leaves energy at 50% but still publishes MinigameFailed, which is why the
		// results start with Failed.
		Assert.Contains("text Energy: 50%", Play("click QTEButton"));	// too early
		HitRing();
		Assert.Contains("text Energy: 55%", Play());
		Assert.Equal(new[] { Failed, Completed }, results.received.Select(n => n.Name));
		Until("text BriefingText: Tap the screen to switch the colour of your shield", 45f);
		// ActualShieldStatus is a fraction, so 0.55 times 100 rounds to 55, matching the 55%
		// shown.
		Assert.Equal(55, Mathf.RoundToInt(Shield.ActualShieldStatus * 100));

		// played again, the same draw puts the ring at the same place: offsets do not add up
		MinigameQTEController qte = GameplayController.SharedInstance.GetComponentsInChildren<MinigameQTEController>(true)[0];
		Vector3[] placed = new Vector3[2];
		for (int i = 0; i < 2; i++)
		{
			// Reseeding before each activation gives both activations the same draw, so equal
			// positions show that the second did not build on the first one's offset.
			UnityEngine.Random.InitState(1);
			qte.Activate(null, null, 0.3f);
			placed[i] = qte.transform.parent.Find("QTEButton").position;
			qte.Deactivate(0f);
		}
		Assert.Equal(placed[0], placed[1]);
	}

	[Fact]
	public void TapsSwitchTheShieldWhoseColourDecidesWhatIsCollectedAndWhatHits()
	{
		ToFlight();
		// a hit's shake, then energy collected while it runs: the camera still comes back to rest
		GamePhaseFlyingCamera camera = GameObject.Find("FlyingCamera").GetComponent<GamePhaseFlyingCamera>();
		Vector3 rest = camera.transform.localPosition;
		// The first shake is for a hit, and the second is a collect shake started 0.2 s later over
		// it; a second after that, the camera must be back exactly where it started.
		camera.StartShaking(true, 1f);
		Play("wait 0.2");
		camera.StartShaking(false, 1f);
		Play("wait 1");
		Assert.Equal(rest, camera.transform.localPosition);

		// A tap at y 1200 leaves the positive (blue) shield in place, while a tap at y 300
		// switches it to negative (red).
		Assert.Contains("image ShieldPositive: Plus blue", Play("tap 360 1200"));	// above the valid height: no switch
		Assert.Contains("image ShieldNegative: Minus red", Play("tap 360 300"));

		long points = Score.ActualPoints;
		float status = Score.ActualMultiplierStatus;
		// A collected entity's type matches the shield's mode, TypeA when positive. It gives at
		// least 20 points and raises the multiplier, and the shield stays at 50%.
		EntityController collected = Meet(true);
		Assert.Equal(Shield.IsPositiveMode ? EntityController.EnergyTypes.TypeA : EntityController.EnergyTypes.TypeB, collected.EnergyType);
		Assert.True(Score.ActualPoints - points >= 20);
		Assert.True(Score.ActualMultiplierStatus > status);
		Assert.Contains("text ShieldValue: 50%", Play());

		// A hit takes the shield from 50% to 30% and resets the multiplier to zero.
		Meet(false);
		Assert.Contains("text ShieldValue: 30%", Play());
		Assert.Equal(0f, Score.ActualMultiplierStatus);
	}

	[Fact]
	public void TheFlightsEndLeadsToRepairWhereSolvedMinigamesRestoreTheShieldThenToTheNextFlight()
	{
		ToFlight();
		Meet(false);
		// Flies on, collecting, until a repair minigame takes presses; the energy shown is still
		// the 30% left by the hit.
		string repair = Fly(Playable, 80f);
		Assert.True(repair.Contains("text Energy: 30%"), repair);
		Assert.Contains("text Title: Repair the shield!", repair);

		// two results at once change the minigame once
		Probe appeared = Probe.Listen(MinigameButton.ButtonWillAppearNotification);
		// Two failures published together must change the minigame only once. Then all the buttons
		// shown are of one kind, and there were as many appear notifications as buttons.
		for (int i = 0; i < 2; i++) NotificationCenter.DefaultCenter.PublishNotification(new Notification(null, Failed));
		Play("wait 0.5");
		repair = Until(Playable, 5f);
		List<string> kinds = Regex.Matches(repair, @"button (Number|Shape|Answer)Button\d").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
		Assert.Single(kinds.Distinct());
		Assert.Equal(kinds.Count, appeared.hits);

		Probe results = Probe.Listen(Completed, Failed);
		// The wrong press keeps energy at 30%, and solving the next minigame adds 10, giving 40%.
		Assert.Contains("text Energy: 30%", Play("click " + Wrong(repair)));
		foreach (string button in Solve(Until(Playable, 5f))) Play("click " + button);
		Assert.Contains("text Energy: 40%", Play());
		Assert.Equal(new[] { Failed, Completed }, results.received.Select(n => n.Name));
		Until("text BriefingText: Collect the energy of your shield's colour", 60f);
		Assert.Equal(1, GameplayController.SharedInstance.PlaythroughFlyingPhaseTimes);
		Assert.Equal(40, Mathf.RoundToInt(Shield.ActualShieldStatus * 100));

		// a draw that leaves the first pass without the shape asked for still shows one
		MinigameShapesController shapes = GameplayController.SharedInstance.GetComponentsInChildren<MinigameShapesController>(true)[0];
		shapes.Reset();
		UnityEngine.Random.InitState(1016);
		shapes.Activate(null, null, 0f);
		// A button counts as shown when its alpha is 1 and its shape type, lowercased and
		// pluralised through Localization, forms the instruction text.
		Assert.Contains(shapes.transform.parent.GetComponentsInChildren<MinigameShapesButton>(true), b => b.GetComponent<CanvasGroup>().alpha == 1f
			&& shapes.InstructionText == string.Format(Localization.Get("minigame_shapes"), Localization.Get("minigame_" + b.ShapeType.ToString().ToLowerInvariant() + "s")));
	}

	[Fact]
	public void TheScreenListsWhatIsAheadInTheTunnelUntilTheCraftMeetsIt()
	{
		ToFlight();
		EntityController next = null;
		// The assignment inside the lambda keeps the entity that Ahead returned when it first
		// found one.
		Until(s => (next = Ahead()) != null, 30f);
		string colour = next.EnergyType == EntityController.EnergyTypes.TypeA ? "blue" : "red";
		// (?m) lets ^ and $ match at each line of the dump, so a single "ahead" line with a
		// one-digit index must show a block at angle 0.
		string near = Until(s => Regex.IsMatch(s, @"(?m)^ahead [0-9]: \w+ block at angle 0$"), 20f);
		Assert.Matches("(?m)^craft: angle 0$", near);
		Assert.Matches("(?m)^ahead [0-9]: " + colour + " block at angle 0$", near);
		Probe met = Probe.Listen(EntityController.EntityDidCollideWithPlayerNotification);
		// Once the collision with that entity has been published, no line of what is ahead remains
		// at angle 0.
		Assert.DoesNotMatch(@"(?m)^ahead [0-9]: .* at angle 0$", Until(s => met.received.Any(n => n.Publisher == next), 5f));
	}

	[Fact]
	public void TheHomeKeyPausesAFlight()
	{
		ToFlight();
		Assert.Contains("button ResumeButton: Resume", Play("home"));
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void PauseStopsTimeAndResumeRestartsIt()
	{
		ToFlight();
		string paused = Play("click PauseButton");
		Assert.Contains("button ResumeButton: Resume", paused);
		Assert.Equal(0f, Time.timeScale);
		long points = Score.ActualPoints;
		// Three seconds of waiting while paused add no points, and two seconds after resuming do
		// add points.
		Play("wait 3");
		Assert.Equal(points, Score.ActualPoints);
		Assert.DoesNotContain("button ResumeButton", Play("click ResumeButton"));
		Assert.Equal(1f, Time.timeScale);
		Play("wait 2");
		Assert.True(Score.ActualPoints > points);
	}

	[Fact]
	public void AnEmptiedShieldEndsTheGameAndTheSignedInUsersResultIsKept()
	{
		// G plus nine hex digits of a new Guid gives a nickname that the shared web API has not
		// seen before.
		string nick = "G" + Guid.NewGuid().ToString("N").Substring(0, 9);
		Register(TestGame.Mail("play"), nick);
		Play("click PlayButton");
		string over = GameOver();
		long score = Score.ActualPoints;
		int xp = GameplayController.SharedInstance.ExperienceController.Earned;
		string formatted;
		ScoreController.FormatScore(score, out formatted);
		Assert.Contains("text ScoreValue: " + formatted, over);
		Assert.Contains("text XPValue: +" + xp, over);
		// The message explains why at least 100 XP is expected from one game.
		Assert.True(xp >= 100, "the demo and setup phases count: " + xp);

		string board = Play("click MenuButton", "click StartButton", "click LeaderboardButton", "wait 1");
		Assert.True(board.Contains("text Username: " + nick), board);
		Assert.Contains("text Score: " + formatted, board);
		// The new run keeps saved data, so the high score and XP on the menu and profile must come
		// from what was saved.
		TestGame.NewRun();
		console = GameConsole.Start();
		Assert.Contains("text HighScoreLabel: " + formatted, Play("click StartButton", "wait 1"));
		Assert.Contains("text XPLabel: " + xp, Play("click ProfileButton"));
	}

	[Fact]
	public void TheGameOverViewRestartsOrGoesBackToTheMenu()
	{
		Play("click StartButton", "click GuestButton");
		GameOver();
		Play("click RestartButton");
		Until("button SkipButton");
		// A restart begins a new game, with the demo again and the points back at zero.
		Assert.Equal(0, Score.ActualPoints);
		GameOver();
		Assert.Contains("button GuestButton", Play("click MenuButton", "click StartButton"));
	}

	[Fact]
	public void InShooterTapsFireBulletsThatDestroyEntitiesForPoints()
	{
		Register(TestGame.Mail("shooter"), "S" + Guid.NewGuid().ToString("N").Substring(0, 9));
		UserProfilesCoordinator.DefaultCoordinator.CurrentUser.UnlockedExtra = true;	// as a scanned code leaves it
		Play("click ProfileButton", "click HomeButton", "click ShooterButton");
		Until("button SkipButton");
		Play("click SkipButton");
		Until("text TapToContinue", 60f);
		// In Shooter the shield shows as off after the tap that ends the freeze.
		Assert.Contains("image ShieldOff: ShieldOff", Play("wait 0.5", "tap 360 300"));
		Probe shots = Probe.Listen(BulletsManager.PlayerHaShotBulletNotification, EntityController.EntityDidCollideWithBulletNotification);
		EntityController target = null;
		Until(s => (target = Ahead()) != null, 30f);
		long points = Score.ActualPoints;
		// A tap at x 100 fires the bullet for TypeA and one at x 600 the bullet for TypeB, which
		// the bullet type check below confirms.
		Play(target.EnergyType == EntityController.EnergyTypes.TypeA ? "tap 100 300" : "tap 600 300");
		Until(s => shots.hits >= 2, 5f);
		// The shot is recorded first and the hit second, so received[1] is the collision,
		// published by the target itself.
		Assert.Same(target, shots.received[1].Publisher);
		Assert.True(Score.ActualPoints - points >= 200);
		Assert.Equal(target.EnergyType, ((BulletController)shots.received[0].Publisher).EnergyType);
	}

	[Fact]
	public void AnAchievementCompletedInPlayIsCountedInTheLeaderboard()
	{
		string mail = TestGame.Mail("achiever");
		Register(mail, "A" + Guid.NewGuid().ToString("N").Substring(0, 9));
		// A newly registered user has none of the 7 achievements.
		Assert.Contains("text AchievementsLabel: Achievements unlocked: 0/7", Play("click LeaderboardButton"));
		Play("click HomeButton", "click PlayButton");
		ToFlightFromDemo();
		// three flights in a row that leave the shield some energy: the flying achievement
		Fly(s => GameplayController.SharedInstance.PlaythroughRepairPhaseTimes == 2 && Playable(s), 400f);
		Achievement flying = AchievementController.DefaultController.GetComponentsInChildren<FlyingAchievement>()[0].Achievement;
		Assert.Equal(100, flying.Percent);
		// Ends the game by taking hits, so the result, with the completed achievement, is saved to
		// the profile.
		Crash();
		Assert.Equal(100, UserProfilesCoordinator.DefaultCoordinator.CurrentUser.GetAchievementStatus(flying).Percent);
		Assert.Contains("text AchievementsLabel: Achievements unlocked: 1/7", Play("click MenuButton", "click StartButton", "click LeaderboardButton", "wait 1"));
		TestGame.NewRunKeepingNothing();	// the web API has it: signed in on another phone
		console = GameConsole.Start();
		// Signing in on the fresh run must bring the achievement back from the web API alone.
		Play("click StartButton", "click LoginButton", "type EmailField " + mail, "type PasswordField pw", "click LoginButton", "wait 1");
		Assert.Contains("text AchievementsLabel: Achievements unlocked: 1/7", Play("click LeaderboardButton", "wait 1"));
	}

	[Fact]
	public void ACompletedSideMissionAddsItsReward()
	{
		Play("click StartButton", "click GuestButton");
		ToFlightFromDemo();
		Fly(s => GameplayController.SharedInstance.PlaythroughRepairPhaseTimes == 2 && s.Contains("text EndPhase"), 400f);
		// the fourth flight draws its mission: this seed draws the fourth, no mistakes
		UnityEngine.Random.InitState(Enumerable.Range(0, 100).First(seed => new System.Random(seed).Next(0, 5) == 3));
		Probe completed = Probe.Listen(SideMission.SideMissionCompletedEvent);
		Assert.Contains("text BriefingText: SIDE MISSION / No mistakes: don't use up your shield", Fly(s => s.Contains("SIDE MISSION"), 30f));
		long points = Score.ActualPoints;
		Fly(s => s.Contains("text SideCompletedText: Side mission completed!"), 120f);
		// The published mission carries a reward of 15000, and the score rises by at least that
		// much.
		Assert.Equal(15000, ((SideMission)completed.received[0].Publisher).Reward);
		Assert.True(Score.ActualPoints - points >= 15000);
	}

	#region Playing
	/// <summary>Runs the commands, then returns the screen.</summary>
	string Play(params string[] commands)
	{
		foreach (string command in commands)
		{
			// A command that works prints nothing, so any output fails the test, with the command
			// and its output as the message.
			string output = console.Execute(command);
			Assert.True(output.Length == 0, command + ": " + output);
		}
		return console.Execute("screen");
	}

	/// <summary>A new user, signed in at the main menu.</summary>
	void Register(string mail, string nick)
	{
		Play("click StartButton", "click RegisterButton", "type EmailField " + mail, "type NicknameField " + nick,
			"type PasswordField pw", "toggle ConditionsToggle", "toggle AgreeToggle", "click RegisterButton", "wait 1");
	}

	/// <summary>Lets time pass, a tenth of a second at a time, until the screen shows what is asked.</summary>
	string Until(Func<string, bool> shown, float seconds, Action step = null)
	{
		// The screen is checked before each step and wait, so a state already shown returns with
		// no time passed. After about seconds / 0.1 checks, for example 150 for 15 s, the test
		// fails with the last screen.
		for (float t = 0f; t < seconds; t += 0.1f)
		{
			string screen = console.Execute("screen");
			if (shown(screen)) return screen;
			if (step != null) step();
			console.Execute("wait 0.1");
		}
		throw new Xunit.Sdk.XunitException("not shown within " + seconds + " s:\n" + console.Execute("screen"));
	}
	/// <summary>
	/// Waits up to 15 s by default for a text to appear anywhere in the dump.
	/// </summary>
	string Until(string text, float seconds = 15f) { return Until(s => s.Contains(text), seconds); }

	void ToSetup()
	{
		Play("click StartButton", "click GuestButton");
		Until("button SkipButton");
		Play("click SkipButton");
		Until("text Instructions: Tap when the ring");
	}

	/// <summary>To the first flight, tapping the freeze away.</summary>
	void ToFlight()
	{
		Play("click StartButton", "click GuestButton");
		ToFlightFromDemo();
	}

	void ToFlightFromDemo()
	{
		Until("button SkipButton");
		Play("click SkipButton");
		Until("text TapToContinue", 60f);
		Play("wait 0.5", "tap 360 300");
	}

	/// <summary>Taps the ring while it is inside the target.</summary>
	void HitRing()
	{
		// The ring's scale must be inside the target window of 0.47 to 0.66 when the button is
		// clicked.
		Until(s => Ring(s) > 0.47f && Ring(s) < 0.66f, 10f);
		Play("click QTEButton");
	}

	static float Ring(string screen)
	{
		// Reads the ring's scale from the QTE button label; "Ring x0.95" gives 0.95. With no ring
		// shown it returns 9, which no window accepts.
		Match m = Regex.Match(screen, @"Ring x(\d\.\d\d)");
		return m.Success ? float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 9f;
	}

	/// <summary>The nearest coloured entity ahead in the player's lane, the middle one while nothing tilts.</summary>
	static EntityController Ahead()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		SpawnPool pool = PoolManager.Pools["entities"];
		if (player == null || pool == null) return null;
		Transform p = player.transform;
		// Lanes / 2 picks the middle lane. Only blocks of the two colours whose Obstacle child
		// lies more than 3 units ahead along the player's forward direction count, so one being
		// passed is skipped, and the nearest by squared distance is taken.
		return new List<Transform>(pool).Select(t => t.GetComponent<EntityController>())
			.Where(e => e.ActualLane == GameplayScene.Lanes / 2 && (e.EnergyType == EntityController.EnergyTypes.TypeA || e.EnergyType == EntityController.EnergyTypes.TypeB))
			.Where(e => Vector3.Dot(e.transform.Find("Obstacle").position - p.position, p.forward) > 3f)
			.OrderBy(e => (e.transform.Find("Obstacle").position - p.position).sqrMagnitude).FirstOrDefault();
	}

	/// <summary>A tap when the shield would do the other thing to what comes next than what is asked.</summary>
	void SetShieldFor(bool collect)
	{
		EntityController next = Ahead();
		// The comparison reads left to right. With a positive shield, a TypeA block ahead and
		// collect false, it becomes true == true, then true != false, so the shield is tapped over
		// to be hit.
		if (next != null && Shield.IsPositiveMode == (next.EnergyType == EntityController.EnergyTypes.TypeA) != collect)
			console.Execute("tap 360 300");
		// A freeze that waits for a tap would stop the flight, so it is tapped away whenever it
		// shows.
		if (Regex.IsMatch(console.Execute("screen"), "text TapToContinue"))
			console.Execute("tap 360 300");
	}

	/// <summary>Flies on, collecting everything, until the screen shows what is asked.</summary>
	string Fly(Func<string, bool> shown, float seconds)
	{
		// Before each tenth of a second, the shield is set to collect the next coloured block.
		return Until(shown, seconds, () => SetShieldFor(true));
	}

	/// <summary>Flies, the shield set to collect or to be hit, until the player meets a coloured entity.</summary>
	EntityController Meet(bool collect)
	{
		// The listener is in place before flying starts, so the first collision recorded is the
		// one returned.
		Probe probe = Probe.Listen(EntityController.EntityDidCollideWithPlayerNotification);
		Until(s => probe.hits > 0, 60f, () => SetShieldFor(collect));
		return (EntityController)probe.received[0].Publisher;
	}

	/// <summary>From the demo, gets hit until the game is over, past repairs; the game over view's screen.</summary>
	string GameOver()
	{
		Until("button SkipButton");
		Play("click SkipButton");
		return Crash();
	}

	/// <summary>
	/// Sets the shield to take every hit until the game over view offers a restart, allowing up to
	/// 400 s for repairs between flights.
	/// </summary>
	string Crash() { return Until(s => s.Contains("button RestartButton"), 400f, () => SetShieldFor(false)); }

	/// <summary>A minigame whose buttons take presses.</summary>
	static bool Playable(string screen)
	{
		// Any "(disabled)" on the screen rules it out, whichever element carries it.
		return screen.Contains("text Instructions") && Regex.IsMatch(screen, @"button (Number|Shape|Answer)Button\d") && !screen.Contains("(disabled)");
	}

	/// <summary>The buttons that solve the repair minigame on the screen, in the order to press them.</summary>
	static List<string> Solve(string screen)
	{
		string instructions = Regex.Match(screen, "text Instructions: (.*)").Groups[1].Value;
		// Maps each minigame button's name to its label, for example NumberButton2 to "12".
		Dictionary<string, string> buttons = Regex.Matches(screen, @"button ((?:Number|Shape|Answer)Button\d): (.*)").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
		Func<Func<string, bool>, List<string>> where = test => buttons.Where(b => test(b.Value)).Select(b => b.Key).ToList();
		Func<string, int> number = v => int.Parse(v);
		// For "7 + 5 = ?" the result 12 selects every button labelled 12; subtraction is handled
		// the same way.
		Match operation = Regex.Match(instructions, @"(\d+) ([+-]) (\d+) = \?");
		if (operation.Success)
		{
			int a = number(operation.Groups[1].Value), b = number(operation.Groups[3].Value);
			int result = operation.Groups[2].Value == "+" ? a + b : a - b;
			return where(v => number(v) == result);
		}
		if (instructions == Localization.Get("minigame_even")) return where(v => number(v) % 2 == 0);
		if (instructions == Localization.Get("minigame_odd")) return where(v => number(v) % 2 == 1);
		if (instructions == Localization.Get("minigame_odd_one_out"))
		{
			List<string> even = where(v => number(v) % 2 == 0), odd = where(v => number(v) % 2 == 1);
			// For labels 3, 5, 8 and 9 only 8 is even, so it is the odd one out; with two or more
			// evens, the single odd label is chosen.
			return even.Count == 1 ? even : odd;
		}
		// Ordering minigames return every button, sorted so that pressing them in turn solves the
		// task.
		if (instructions == Localization.Get("minigame_ascending")) return buttons.OrderBy(b => number(b.Value)).Select(b => b.Key).ToList();
		if (instructions == Localization.Get("minigame_descending")) return buttons.OrderBy(b => -number(b.Value)).Select(b => b.Key).ToList();
		foreach (string shape in new[] { "Triangle", "Square", "Circle" })
		{
			string plural = Localization.Get("minigame_" + shape.ToLowerInvariant() + "s");
			if (instructions == string.Format(Localization.Get("minigame_shapes"), plural)) return where(v => v.StartsWith(shape));
			foreach (string colour in new[] { "red", "blue", "green", "yellow", "orange", "purple", "pink", "white" })
				if (instructions == string.Format(Localization.Get("minigame_shapes_colored"), Localization.Get("minigame_color_" + colour), plural))
					return where(v => v == shape + (colour == "white" ? "" : " " + colour));
		}
		for (int n = 1; n <= 24; n++)	// the scene's trivia: the right answer of question n is answer n % 3
			if (instructions == Localization.Get("trivia_" + n + "_question")) return where(v => v == Localization.Get("trivia_" + n + "_answer_" + n % 3));
		throw new Xunit.Sdk.XunitException("no minigame for: " + instructions);
	}

	/// <summary>A button whose press fails the minigame on the screen.</summary>
	static string Wrong(string screen)
	{
		// In an ordering minigame every button is in the solution, so pressing its last button
		// first is the wrong move. In the other minigames the first button outside the solution is
		// the wrong one.
		List<string> right = Solve(screen);
		if (Regex.IsMatch(screen, "text Instructions: " + Regex.Escape(Localization.Get("minigame_ascending")) + "|" + Regex.Escape(Localization.Get("minigame_descending"))))
			return right[right.Count - 1];
		return Regex.Matches(screen, @"button ((?:Number|Shape|Answer)Button\d):").Cast<Match>().Select(m => m.Groups[1].Value).FirstOrDefault(b => !right.Contains(b));
	}
	#endregion
}
