/*
 * Checks small gameplay parts one at a time on a freshly reset game: the no-blocks side mission,
 * the four number minigames, the music fader and the speed stop. Probe.Listen records which of the
 * given notifications a block of code publishes, so each check compares that record with the
 * expected name. Minigame builds a canvas holding six wired number buttons and runs the engine
 * briefly so Start has run. Shown runs the engine one second so the show or hide tweens finish
 * before listing the buttons a player could tap.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The no-blocks side mission, the four number minigames of the repair phase, and the
/// phases' music fader and speed stop, each on its own.</summary>
public class RepairPartsTests
{
	/// <summary>
	/// The notification names a minigame publishes on success and on failure.
	/// </summary>
	const string Completed = "MinigameCompleted", Failed = "MinigameFailed";

	public RepairPartsTests() { TestGame.Fresh(); }

	[Fact]
	public void NoBlocksMissionCompletesWhenStoppedWithoutABlockHit()
	{
		new GameObject("GameplayController", typeof(GameplayController)).SetActive(false);	// Awake only: SharedInstance for the reward
		SideMissionNoBlocks mission = new GameObject("NoBlocks").AddComponent<SideMissionNoBlocks>();
		Probe probe = Probe.Listen(SideMission.SideMissionCompletedEvent);

		// A generic-energy hit during the mission stops it from completing; a speed-booster hit
		// does not.
		Assert.Equal("", probe.Run(() => { mission.StartBehaviour(); Collide(EntityController.EnergyTypes.Generic); mission.StopBehaviour(); }));
		Assert.Equal(SideMission.SideMissionCompletedEvent, probe.Run(() => { mission.StartBehaviour(); Collide(EntityController.EnergyTypes.SpeedBooster); mission.StopBehaviour(); }));
	}

	[Theory]
	[InlineData(typeof(MinigameAddNumbersController), "minigame_add", 1)]
	[InlineData(typeof(MinigameSubstractNumbersController), "minigame_subtract", -1)]
	public void OperationCompletesOnTheResultAndFailsOnAnyOther(Type type, string key, int sign)
	{
		MinigameController minigame = Minigame(type, key);
		Probe probe = Probe.Listen(Completed, Failed);

		minigame.Activate(null, null, 0.5f);
		MinigameNumberButton[] shown = Shown(minigame);
		// The operands are read from the instruction text; sign turns the same pattern into a sum
		// or a difference, so "Tap the result: 7 - 3 = ?" with sign -1 gives 4.
		Match operation = Regex.Match(minigame.InstructionText, @"^Tap the result: (\d+) [+-] (\d+) = \?$");
		Assert.True(operation.Success, minigame.InstructionText);
		int result = int.Parse(operation.Groups[1].Value) + sign * int.Parse(operation.Groups[2].Value);
		Assert.Equal(6, shown.Length);
		// A wrong button fails, and exactly one of the six shows the result and completes.
		Assert.Equal(Failed, probe.Run(() => Press(shown.First(b => b.NumberValue != result))));
		Assert.Equal(Completed, probe.Run(() => Press(shown.Single(b => b.NumberValue == result))));

		// After deactivation no button is tappable.
		minigame.Deactivate(0.5f);
		Assert.Empty(Shown(minigame));
	}

	[Theory]
	[InlineData(typeof(MinigameAscendingNumbersController), "minigame_ascending", 1)]
	[InlineData(typeof(MinigameDescendingNumbersController), "minigame_descending", -1)]
	public void SequenceCompletesOnTheLastInOrderAndFailsOutOfOrder(Type type, string key, int order)
	{
		MinigameController minigame = Minigame(type, key);
		Probe probe = Probe.Listen(Completed, Failed);

		minigame.Activate(null, null, 0.5f);
		// Multiplying by order sorts ascending for 1 and descending for -1.
		MinigameNumberButton[] sorted = Shown(minigame).OrderBy(b => order * b.NumberValue).ToArray();
		Assert.Equal(Localization.Get(key), minigame.InstructionText);
		Assert.Equal(3, sorted.Length);
		// Pressing the second number first is out of order and fails.
		Assert.Equal(Failed, probe.Run(() => Press(sorted[1])));

		minigame.Deactivate(0.5f);
		Assert.Empty(Shown(minigame));
		// After reactivation, pressing in order publishes nothing for the first two and completion
		// on the last.
		minigame.Activate(null, null, 0.5f);
		sorted = Shown(minigame).OrderBy(b => order * b.NumberValue).ToArray();
		Assert.Equal(new[] { "", "", Completed }, sorted.Select(b => probe.Run(() => Press(b))));
	}

	[Fact]
	public void MusicStoppedWhileFadingInEndsSilent()
	{
		MusicFader music = new GameObject("music", typeof(AudioSource)).AddComponent<MusicFader>();
		Engine.Run(0.1f);
		// A one-second fade-in is cut off after 0.2 s by a 0.2 s stop; 1.5 s later the music must
		// be stopped at volume zero.
		music.Play(1f);
		Engine.Run(0.2f);
		music.Stop(0.2f);
		Engine.Run(1.5f);
		Assert.False(music.IsPlaying());
		Assert.Equal(0f, music.GetComponent<AudioSource>().volume);
	}

	[Fact]
	public void AnUnanimatedSpeedStopStopsAtOnce()
	{
		SpeedController speed = new GameObject("speed").AddComponent<SpeedController>();
		Engine.Run(1f);
		Probe probe = Probe.Listen(SpeedController.DidStopNotification);
		// An unanimated stop publishes DidStop within the same call and leaves the speed at zero.
		Assert.Equal(SpeedController.DidStopNotification, probe.Run(() => speed.Stop(false, 1f)));
		Assert.Equal(0f, speed.GetActualSpeed());
	}

	static void Collide(EntityController.EnergyTypes type)
	{
		// A prefab's entity: no Awake, so no trail to give it.
		EntityController entity = Engine.BuildAsset(() => new GameObject("entity", typeof(EntityController))).GetComponent<EntityController>().Set("energyType", type);
		// The entity itself is the sender, carrying the energy type the mission checks.
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(entity, EntityController.EntityDidCollideWithPlayerNotification));
	}

	/// <summary>A minigame holding six number buttons, as the gameplay scene sets them; Start has run.</summary>
	static MinigameController Minigame(Type type, string instructions)
	{
		MinigameController minigame = Engine.Build(() =>
		{
			// Each button gets a label, its click wired to ButtonWasPressed and its scale tween
			// disabled with the tween's finish wired back to the button.
			GameObject root = SceneKit.UI(type.Name, SceneKit.UI("Canvas", null, typeof(Canvas)), type);
			MinigameNumberButton[] buttons = new MinigameNumberButton[6];
			for (int i = 0; i < buttons.Length; i++)
			{
				GameObject go = SceneKit.UI("Number" + i, root, typeof(Image), typeof(Button), typeof(MinigameNumberButton));
				buttons[i] = go.GetComponent<MinigameNumberButton>().Set("numberLabel", SceneKit.Label(go, "Label", null));
				go.GetComponent<Button>().onClick.AddPersistentListener(buttons[i], "ButtonWasPressed");
				UITweenScale tween = go.GetComponent<UITweenScale>();
				tween.enabled = false;
				tween.onFinished.AddPersistentListener(buttons[i], "TweenScaleAniamtionDidFinished");
			}
			return ((MinigameController)root.GetComponent(type)).Set("buttons", buttons).Set("instructions", instructions);
		});
		// Running 0.1 s lets Start run before the test activates the minigame.
		Engine.Run(0.1f);
		return minigame;
	}

	/// <summary>The buttons a player can tap once the show or hide tweens are over.</summary>
	static MinigameNumberButton[] Shown(MinigameController minigame)
	{
		Engine.Run(1f);
		// Only buttons GameConsole would let a player click count as shown.
		return minigame.GetComponentsInChildren<MinigameNumberButton>().Where(b => GameConsole.IsClickable(b.GetComponent<Button>())).ToArray();
	}

	/// <summary>
	/// Invokes the click event directly, as a tap would.
	/// </summary>
	static void Press(MinigameNumberButton button) { button.GetComponent<Button>().onClick.Invoke(); }
}
