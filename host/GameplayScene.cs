// The gameplay scene: the gameplay controller with its four phases (demo, setup, flying, repair),
// each with its camera, UI root and music; the fade, the minigames and their coordinator, the
// flight's path, probe, extruder, entities and bullets with their pools, the HUD, pause and game
// over views, and the prefabs the scripts instantiate (spline, tunnel node, one entity per lane,
// bullet). Art is left blank: images carry named placeholder sprites and no pixels, meshes are a
// single quad.
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Builds the gameplay scene's object tree. `Build` creates the shared pieces first, then the
/// GameplayController root with its phases, then the pause and game over views. The helpers below
/// return the component they make, so callers can chain `Set` calls onto it.
/// </summary>
public static class GameplayScene
{
	public const int Lanes = 5;
	/// <summary>
	/// Entity computes a lane's angle as (lane - 2) * 30 degrees, so the five lanes sit at -60,
	/// -30, 0, 30 and 60. At radius 3.5, lane 2 lands at (0, -3.5, 0), the same offset as the
	/// craft's hull and the bullet's collider.
	/// </summary>
	public const float LaneStep = 30f, LaneRadius = 3.5f;	// lanes at -60..60 degrees around the bottom of the tunnel

	public static void Build()
	{
		// One quad mesh is shared by the tunnel node and every entity's trail.
		Mesh quad = Quad();
		UIFadeController fade = Fade();
		// the scripts call TypeA energy blue (blue bullets, blue blocks) and TypeB red
		Node("GameConfig", null, typeof(GameConfig)).GetComponent<GameConfig>().Set("colorTypeA", Color.blue).Set("colorTypeB", Color.red).Set("trailTypeA", new Material()).Set("obstacleTypeA", new Material())
			.Set("trailTypeB", new Material()).Set("obstacleTypeB", new Material()).Set("trailGeneric", new Material()).Set("obstacleGeneric", new Material())
			.Set("trailSpeedBooster", new Material()).Set("obstacleSpecial", new Material()).Set("trailSpecial", new Material())
			.Set("obstacleProtection", new Material()).Set("trailProtection", new Material());
		// The ExtruderController's target tag "PathProbe" matches the tag given to the probe in
		// Flying.
		Node("InputController", null, typeof(InputController));
		// The tag lets other code find this object by tag rather than by reference.
		GameObject path = Node("PathController", null, typeof(PathController));
		path.tag = "PathController";
		// The spline prefab is the straight 80-knot path built by Spline below.
		path.GetComponent<PathController>().splinePrefab = Engine.BuildAsset(Spline);
		ExtruderController extruder = Node("ExtruderController", null, typeof(ExtruderController)).GetComponent<ExtruderController>();
		extruder.targetTag = "PathProbe";
		extruder.minimumDistance = 2f;
		// GameConsole.Tunnel looks this pool up by the name "entities", so the object name must
		// stay as it is.
		SpawnPool entities = Node("entities", null, typeof(SpawnPool)).GetComponent<SpawnPool>();
		// This adds one prefab per lane, named entity00 to entity04, each with its block already
		// placed at its lane's angle.
		for (int lane = 0; lane < Lanes; lane++) entities.prefabList.Add(Engine.BuildAsset(() => Entity(lane, quad)).transform);
		Node("EntitiesManager", null, typeof(EntitiesManager));
		Node("bullets", null, typeof(SpawnPool)).GetComponent<SpawnPool>().prefabList.Add(Engine.BuildAsset(Bullet).transform);
		GameObject bullets = Node("BulletsManager", null, typeof(AudioSource), typeof(BulletsManager));
		// With playOnAwake off, the source stays silent until a script plays it.
		bullets.GetComponent<AudioSource>().playOnAwake = false;
		// made before the controllers, so that its views start before the controllers publish
		GameObject flyingView = FlyingView();

		// The five controllers are created together as the root's components. GameplayController
		// is added afterwards, so it joins an object that already carries them.
		GameObject root = Node("GameplayController", null, typeof(SpeedController), typeof(ShieldController), typeof(ScoreController), typeof(ExperienceController), typeof(ProtectionController));
		root.GetComponent<SpeedController>().topValue = 30f;
		GameplayController gameplay = root.AddComponent<GameplayController>();
		// The game opens in the demo phase; the other phases wait under the same root.
		gameplay.startPhase = GameplayController.GamePhases.Demo;
		gameplay.Set("fadeController", fade).Set("bulletsManager", bullets.GetComponent<BulletsManager>());
		MinigamesCoordinator minigames = Node("MinigamesCoordinator", null, typeof(MinigamesCoordinator)).GetComponent<MinigamesCoordinator>();
		// The coordinator hands its 30 seconds to the minigames of the setup and repair phases.
		minigames.overallDuration = 30f;

		// The four phases become children of the root in this order: demo, setup, flying, repair.
		Demo(root);
		UIMinigamesCoordinator setupUI, repairUI;
		GameObject setupGames = Setup(root, minigames, out setupUI);
		// The flight's UI root is the top-level view built above, not a child of the phase object.
		Flying(root, quad).uiRoot = flyingView;
		GameObject repairGames = Repair(root, minigames, out repairUI);
		// The coordinator is wired only after both minigame roots and both views exist, since it
		// needs all four references.
		minigames.Set("setupMinigamesRoot", setupGames).Set("repairMinigameRoot", repairGames)
			.Set("uiSetupMinigamesCoordinator", setupUI).Set("uiRepairMinigamesCoordinator", repairUI);
		// Pause and game over are built last as top-level canvases, outside the phase tree.
		Pause();
		GameOver();
	}

	#region Helpers
	/// <summary>A phase's object, with its music and transition times.</summary>
	static T Phase<T>(GameObject root, string name) where T : GamePhaseController
	{
		// The AudioSource and MusicFader come first, so the phase component is added to an object
		// that already carries its music parts.
		GameObject go = Node(name, root, typeof(AudioSource), typeof(MusicFader));
		go.GetComponent<AudioSource>().playOnAwake = false;
		T phase = go.AddComponent<T>();
		// Each phase gets a fresh TransitionParams with its default values.
		phase.transitionParams = new GamePhaseController.TransitionParams();
		return phase;
	}

	static GameObject PhaseCamera(GameObject phase, string name, params AnimatorClip[] clips)
	{
		GameObject camera = Node(name, phase, typeof(Camera), typeof(AudioListener));
		// The Animator is added only when clips are given, so a camera without clips has no
		// animator at all.
		if (clips.Length > 0) camera.AddComponent<Animator>().clips.AddRange(clips);
		return camera;
	}

	static AnimatorClip Clip(string name, float length, string startParameter, bool loop, params AnimationEvent[] events)
	{
		// `startParameter` names what starts the clip. `loop` decides whether it repeats after
		// `length` seconds.
		AnimatorClip clip = new AnimatorClip { name = name, length = length, startParameter = startParameter, loop = loop };
		clip.events.AddRange(events);
		return clip;
	}

	static AnimationEvent Event(float time, string function, string parameter)
	{
		// The animation event carries only a string parameter.
		return new AnimationEvent { time = time, functionName = function, stringParameter = parameter };
	}

	/// <summary>A tween that waits, disabled, for its script; onFinished calls the method.</summary>
	static T Tween<T>(GameObject go, Object target, string finished) where T : UITweener
	{
		// An existing tween of the same type is reused, so two calls on one object share a single
		// tween.
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		// Disabled, the tween does not run on its own; it waits until a script starts it.
		tween.enabled = false;
		// A null method name means the tween's finish reaches no script.
		if (finished != null) tween.onFinished.AddPersistentListener(target, finished);
		return tween;
	}

	static Image Picture(GameObject parent, string name, string sprite)
	{
		Image image = UI(name, parent, typeof(Image)).GetComponent<Image>();
		// The sprite carries only a name and no pixels. GameConsole prints that name for the
		// image. With a null name the image has no sprite, and the screen lists it only if it is a
		// filled bar.
		if (sprite != null) image.sprite = new Sprite { name = sprite };
		return image;
	}

	static ParticleSystem Particles(GameObject parent, string name)
	{
		return Node(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
	}

	static Mesh Quad()
	{
		Mesh quad = new Mesh();
		// The corners run from -1 to 1, making a 2 by 2 square in the XY plane facing along Z.
		quad.vertices = new[] { new Vector3(-1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0) };
		quad.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		// Two triangles, 0-1-2 and 0-2-3, cover the square.
		quad.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		return quad;
	}
	#endregion

	static UIFadeController Fade()
	{
		GameObject canvas = UI("UIFade", null, typeof(Canvas));
		// The fade cover is a black image under its own top-level canvas.
		GameObject cover = UI("Fade", canvas, typeof(CanvasGroup), typeof(Image));
		// Starting at alpha 0 leaves the scene uncovered until a fade runs.
		cover.GetComponent<CanvasGroup>().alpha = 0f;
		cover.GetComponent<Image>().color = Color.black;
		UIFadeController fade = cover.AddComponent<UIFadeController>();
		// When the alpha tween finishes, it calls `FadeAnimationDidFinished` on the fade
		// controller.
		return fade.Set("tweenAlpha", Tween<UITweenAlpha>(cover, fade, "FadeAnimationDidFinished"));
	}

	#region Demo
	/// <summary>
	/// The order of these names sets the order of the pin events in the demo loop.
	/// </summary>
	static readonly string[] Pins = { "shield", "energy", "score", "multiplier", "speed" };

	static void Demo(GameObject root)
	{
		GamePhaseDemoController demo = Phase<GamePhaseDemoController>(root, "DemoPhase");
		List<AnimationEvent> pinEvents = new List<AnimationEvent>();
		// Pin i fires at 2 + 4i seconds: 2, 6, 10, 14 and 18. Each fires in the middle of its own
		// 4-second slot, and its parameter is "Pin_" plus the name.
		for (int i = 0; i < Pins.Length; i++) pinEvents.Add(Event(2f + 4f * i, "OnAnimationEvent", "Pin_" + Pins[i]));
		// The loop lasts 4 × 5 = 20 seconds, so all five pin events fit before it repeats. It
		// starts on the "BeginLoop" parameter.
		GameObject camera = PhaseCamera(demo.gameObject, "DemoCamera", Clip("DemoLoop", 4f * Pins.Length, "BeginLoop", true, pinEvents.ToArray()));
		camera.AddComponent<DemoAnimationEventsCoordinator>();

		GameObject ui = UI("UIDemo", demo.gameObject, typeof(Canvas), typeof(CanvasGroup));
		UIDemoController controller = ui.AddComponent<UIDemoController>();
		// The info button gets its own CanvasGroup so it can be faded apart from the rest of the
		// demo UI. GameConsole marks it "(dimmed)" when its groups' alpha multiplies to 0.5 or
		// less.
		GameObject info = Button(ui, "InfoButton", "demo_info", controller, "InfoButtonWasPressed").gameObject;
		info.AddComponent<CanvasGroup>();
		Button(ui, "SkipButton", "demo_skip", controller, "SkipButtonWasPressed");
		GameObject pins = UI("Pins", ui, typeof(CanvasGroup));
		List<UIInfoPinController> pinControllers = new List<UIInfoPinController>();
		foreach (string pin in Pins)
		{
			// Each pin is named "Pin_" plus the name, the same text its camera event carries.
			GameObject go = UI("Pin_" + pin, pins, typeof(CanvasGroup));
			// The pin's alpha tween has no finish listener.
			Tween<UITweenAlpha>(go, null, null);
			Label(go, "Caption", "demo_pin_" + pin);
			pinControllers.Add(go.AddComponent<UIInfoPinController>());
		}
		// The demo view's own CanvasGroup and tween fade the whole demo UI. The pins share a
		// separate group.
		controller.Set("tweenAlpha", Tween<UITweenAlpha>(ui, null, null)).Set("canvasGroup", ui.GetComponent<CanvasGroup>())
			.Set("infoButtonCanvasGroup", info.GetComponent<CanvasGroup>()).Set("allPinsCanvasGroup", pins.GetComponent<CanvasGroup>());
		demo.uiRoot = ui;
		// The pin controllers are handed over in the order of the names above.
		demo.Set("cameraAnimator", camera.GetComponent<Animator>()).Set("musicFader", demo.GetComponent<MusicFader>()).Set("uiPinsControllers", pinControllers.ToArray());
	}
	#endregion

	#region Setup and repair
	/// <summary>A camera on the track into the black hole: when the minigames' time is up it follows
	/// the track, and the clip's end leads to the next flight.</summary>
	static void BlackHoleTrack(GameObject phase, string name, string clip, float delay, params AnimationEvent[] events)
	{
		// The clip runs 3 seconds and does not loop. Callers put their "AnimationFinished" event
		// at 2.9 seconds, just before its end.
		GameObject camera = PhaseCamera(phase, name, Clip(clip, 3f, "FollowTrack", false, events));
		FollowTrackController track = camera.AddComponent<FollowTrackController>();
		// The track starts when the minigames' time-expired notification arrives, after
		// `delayOnBegin` seconds.
		track.beginEventName = MinigamesCoordinator.GameplayTimeExpiredNotification;
		track.delayOnBegin = delay;
		GameObject hole = Node("BlackHole", phase, typeof(BlackHoleRotator));
		// The black hole sits 40 units ahead along Z.
		hole.transform.position = new Vector3(0, 0, 40);
	}

	static GameObject Setup(GameObject root, MinigamesCoordinator minigames, out UIMinigamesCoordinator ui)
	{
		GamePhaseSetupController setup = Phase<GamePhaseSetupController>(root, "SetupPhase");
		setup.minigamesCoordinator = minigames;
		setup.Set("musicFader", setup.GetComponent<MusicFader>());
		// Setup waits 1 second after the minigame time runs out before following the track.
		BlackHoleTrack(setup.gameObject, "SetupCamera", "EnterBlackHole1", 1f, Event(2.9f, "AnimationFinished", "EnterBlackHole1"));
		setup.uiRoot = UI("UISetup", setup.gameObject, typeof(Canvas));
		// The setup view gets no title key; repair passes "ingame_repair_title".
		ui = MinigamesView(setup.uiRoot, null);
		GameObject games = UI("SetupMinigames", ui.gameObject);
		MinigameQTEController qte = UI("QTE", games).AddComponent<MinigameQTEController>();
		// The one QTE button rewards 0.05 energy, half the 0.1 that each repair minigame gives.
		qte.Set("buttons", new[] { QTEButton(games) }).Set("rewardedEnergy", 0.05f);
		return games;
	}

	static MinigameQTEButton QTEButton(GameObject parent)
	{
		MinigameQTEButton button = GameButton<MinigameQTEButton>(parent, "QTEButton");
		GameObject go = button.gameObject;
		// The button starts fully transparent, and the QTE minigame fades it in.
		go.GetComponent<CanvasGroup>().alpha = 0f;	// shown by its minigame
		Image ring = Picture(go, "Ring", "Ring");
		// The target is scaled to 0.67, so GameConsole describes it with " x0.67".
		Picture(go, "Target", "Target").transform.localScale = Vector3.one * 0.67f;	// the ring counts while inside the target
		Image ok = Picture(go, "Hit", "Check"), failed = Picture(go, "Miss", "Cross");
		// The hit and miss images both call the same `FeedbackAnimationDidFinished` method when
		// their fades end.
		Tween<UITweenAlpha>(ok.gameObject, button, "FeedbackAnimationDidFinished");
		Tween<UITweenAlpha>(failed.gameObject, button, "FeedbackAnimationDidFinished");
		// The ring's fade calls a different method, `TweenFadeAnimationDidFinished`.
		return button.Set("timingImage", ring).Set("timingTweenAlpha", Tween<UITweenAlpha>(ring.gameObject, button, "TweenFadeAnimationDidFinished"))
			.Set("minigameOK", ok).Set("minigameFailed", failed);
	}

	/// <summary>The minigames' HUD: timer, instructions, energy and multiplier, feedback, end text; lit by its tween.</summary>
	static UIMinigamesCoordinator MinigamesView(GameObject parent, string titleKey)
	{
		GameObject view = UI("Minigames", parent, typeof(CanvasGroup));
		// The HUD starts hidden, and its alpha tween lights it.
		view.GetComponent<CanvasGroup>().alpha = 0f;
		UIMinigamesCoordinator ui = view.AddComponent<UIMinigamesCoordinator>();
		Tween<UITweenAlpha>(view, ui, "TweenAnimationDidFinished");
		Label(view, "Title", titleKey);
		Label(view, "TimeTitle", "ingame_time");
		Text[] time = new Text[4];
		// The labels are made from Time3 down to Time0, so GameConsole, which walks children in
		// order, lists Time3 first. The array still maps `timeLabel00` to Time0.
		for (int i = 3; i >= 0; i--) time[i] = Label(view, "Time" + i, null);
		Label(view, "EnergyTitle", "ingame_shield");
		ui.Set("timeLabel00", time[0]).Set("timeLabel01", time[1]).Set("timeLabel02", time[2]).Set("timeLabel03", time[3])
			.Set("energyLabel", Label(view, "Energy", null)).Set("multiplierLabel", Label(view, "Multiplier", null))
			.Set("instructionsLabel", Label(view, "Instructions", null)).Set("userInteractionBlocker", UI("Blocker", view));
		Image ok = Picture(view, "MinigameOK", "Check"), failed = Picture(view, "MinigameFailed", "Cross");
		Tween<UITweenAlpha>(ok.gameObject, null, null);
		Tween<UITweenAlpha>(failed.gameObject, null, null);
		// The end-of-phase text, like the hit and miss images, waits on its own alpha tween
		// without a finish listener.
		Text end = Label(view, "EndPhase", null);
		Tween<UITweenAlpha>(end.gameObject, null, null);
		return ui.Set("minigameOK", ok).Set("minigameFailed", failed).Set("endPhaseText", end);
	}

	static GameObject Repair(GameObject root, MinigamesCoordinator minigames, out UIMinigamesCoordinator ui)
	{
		GamePhaseRepairController repair = Phase<GamePhaseRepairController>(root, "RepairPhase");
		repair.minigamesCoordinator = minigames;
		repair.particleSystems = new[] { Particles(repair.gameObject, "Sparks") };
		// Repair waits 2.5 seconds before following the track. Its clip also fires
		// `RepairPrepareEnterBlackHole` at 0.1 seconds.
		BlackHoleTrack(repair.gameObject, "RepairCamera", "EnterBlackHole3", 2.5f, Event(0.1f, "RepairPrepareEnterBlackHole", null), Event(2.9f, "AnimationFinished", "EnterBlackHole3"));
		repair.uiRoot = UI("UIRepair", repair.gameObject, typeof(Canvas));
		ui = MinigamesView(repair.uiRoot, "ingame_repair_title");
		GameObject games = UI("RepairMinigames", ui.gameObject);

		// The number minigames share one set of buttons, the shape ones another: one minigame plays at a time.
		MinigameNumberButton[] numbers = new MinigameNumberButton[9];
		// Buttons are named NumberButton1 to NumberButton9, each with a Value label for its
		// number.
		for (int i = 0; i < numbers.Length; i++)
		{
			numbers[i] = GameButton<MinigameNumberButton>(games, "NumberButton" + (i + 1));
			numbers[i].Set("numberLabel", Label(numbers[i].gameObject, "Value", null));
		}
		// The same nine buttons go to all seven number minigames.
		Minigame<MinigameEvenNumbersController>(games, "minigame_even").Set("buttons", numbers);
		Minigame<MinigameOddNumbersController>(games, "minigame_odd").Set("buttons", numbers);
		Minigame<MinigameNumberOddOneOutController>(games, "minigame_odd_one_out").Set("buttons", numbers);
		Minigame<MinigameAddNumbersController>(games, "minigame_add").Set("buttons", numbers);
		Minigame<MinigameSubstractNumbersController>(games, "minigame_subtract").Set("buttons", numbers);
		Minigame<MinigameAscendingNumbersController>(games, "minigame_ascending").Set("buttons", numbers);
		Minigame<MinigameDescendingNumbersController>(games, "minigame_descending").Set("buttons", numbers);

		// The three shape sprites are one array shared by all nine shape buttons.
		Sprite[] sprites = { new Sprite { name = "Triangle" }, new Sprite { name = "Square" }, new Sprite { name = "Circle" } };
		MinigameShapesButton[] shapes = new MinigameShapesButton[9];
		for (int i = 0; i < shapes.Length; i++)
		{
			shapes[i] = GameButton<MinigameShapesButton>(games, "ShapeButton" + (i + 1));
			// Each shape button's own Image is its background, and a child Icon image without a
			// sprite shows the shape.
			shapes[i].Set("buttonImage", shapes[i].GetComponent<Image>()).Set("buttonIcon", Picture(shapes[i].gameObject, "Icon", null)).Set("shapesSprites", sprites);
		}
		// The plain shapes minigame always uses white buttons.
		Minigame<MinigameShapesController>(games, "minigame_shapes").Set("buttons", shapes).Set("buttonColor", Color.white);
		// The four colour pairs use the same RGB values as GameConsole's colour names. For
		// example, (1, 0.5, 0) is matched back to "orange".
		Minigame<MinigameShapesColoredController>(games, "minigame_shapes_colored").Set("buttons", shapes).Set("colorConfigurations", new[]
		{
			Colors(Color.red, "red", Color.blue, "blue"), Colors(new Color(0f, 1f, 0f), "green", Color.yellow, "yellow"),
			Colors(new Color(1f, 0.5f, 0f), "orange", new Color(0.5f, 0f, 0.5f), "purple"), Colors(new Color(1f, 0.4f, 0.7f), "pink", Color.white, "white"),
		});

		MinigameTriviaButton[] answers = new MinigameTriviaButton[3];
		for (int i = 0; i < answers.Length; i++)
		{
			// Answer ids run 1 to 3, following the button order.
			answers[i] = GameButton<MinigameTriviaButton>(games, "AnswerButton" + (i + 1)).Set("id", i + 1);
			answers[i].Set("answerLocalize", Label(answers[i].gameObject, "Answer", null).gameObject.AddComponent<UILocalize>());
		}
		Trivia[] trivia = new Trivia[24];
		// Question n gets answer keys _0 to _2, and its correct answer is n % 3. So questions 1,
		// 2, 3, 4 get 1, 2, 0, 1.
		for (int n = 1; n <= trivia.Length; n++)
			trivia[n - 1] = new Trivia { titleKey = "trivia_" + n + "_question", answersKeys = new[] { "trivia_" + n + "_answer_0", "trivia_" + n + "_answer_1", "trivia_" + n + "_answer_2" }, correctAnswer = n % 3 };
		// The trivia minigame gets no instructions key.
		Minigame<MinigameTriviaController>(games, null).Set("buttons", answers).Set("allTrivia", trivia);
		return games;
	}

	static T Minigame<T>(GameObject parent, string instructions) where T : MinigameController
	{
		// Each minigame's object is named after its type and rewards 0.1 energy. Setup's QTE
		// overrides the reward to 0.05.
		return UI(typeof(T).Name, parent).AddComponent<T>().Set("instructions", instructions).Set("rewardedEnergy", 0.1f);
	}

	static ColorConfig Colors(Color primary, string primaryName, Color secondary, string secondaryName)
	{
		// The colour names become localisation keys by adding "minigame_color_" in front, e.g.
		// "minigame_color_red".
		return new ColorConfig { primaryColor = primary, primaryName = "minigame_color_" + primaryName, secondaryColor = secondary, secondaryName = "minigame_color_" + secondaryName };
	}

	/// <summary>A minigame button: it shows and hides with its scale tween; a click presses it.</summary>
	static T GameButton<T>(GameObject parent, string name) where T : MinigameButton
	{
		GameObject go = UI(name, parent, typeof(Image), typeof(Button), typeof(T));
		T button = go.GetComponent<T>();
		// A persistent listener routes the Button's click to `ButtonWasPressed`. GameConsole's
		// `click` invokes `onClick`, so it reaches the minigame button this way.
		go.GetComponent<Button>().onClick.AddPersistentListener(button, "ButtonWasPressed");
		// The scale tween shows and hides the button, and its finish goes to the named method on
		// the button.
		Tween<UITweenScale>(go, button, "TweenScaleAniamtionDidFinished");
		return button;
	}
	#endregion

	#region Flying
	static GamePhaseFlyingController Flying(GameObject root, Mesh quad)
	{
		GamePhaseFlyingController flying = Phase<GamePhaseFlyingController>(root, "FlyingPhase");
		// New tunnel nodes come from a prefab built from the shared quad.
		flying.tunnelGenerationSpeed = 40f;
		flying.renderingNodePrefab = Engine.BuildAsset(() => TunnelNode(quad));
		// The craft rides the path with MegaShapeFollow. GameConsole finds it by the "Player" tag
		// and reads its angle from `follow.rotate.z`.
		GameObject player = Node("Player", flying.gameObject, typeof(MegaShapeFollow), typeof(FollowPathController), typeof(PlayerController), typeof(BoxCollider));
		player.tag = "Player";
		player.GetComponent<PlayerController>().tiltSpeed = 30f;
		BoxCollider hull = player.GetComponent<BoxCollider>();
		hull.isTrigger = true;
		// The hull sits 3.5 below the path, at the bottom of the tunnel, level with lane 2's
		// block.
		hull.center = new Vector3(0f, -LaneRadius, 0f);
		hull.size = Vector3.one * 0.6f;
		GameObject camera = Node("FlyingCamera", player, typeof(Camera), typeof(AudioListener), typeof(AudioSource), typeof(CC_Grayscale), typeof(CC_RGBSplit), typeof(CC_Wiggle), typeof(CC_FastVignette));
		camera.GetComponent<AudioSource>().playOnAwake = false;
		camera.GetComponent<Camera>().fieldOfView = 90f;
		// The camera rides with the craft, 1.5 below and 4 behind it, with a 90-degree field of
		// view.
		camera.transform.localPosition = new Vector3(0f, -1.5f, -4f);
		camera.AddComponent<GamePhaseFlyingCamera>().wormholeExitingEffects = new[] { Particles(camera, "WormholeExit") };
		// The probe's tag matches the extruder's `targetTag`.
		GameObject probe = Node("PathProbe", flying.gameObject, typeof(MegaShapeFollow), typeof(FollowPathController));
		probe.tag = "PathProbe";
		// With `smoothSpeedChanges` off, the probe takes speed changes at once.
		probe.GetComponent<FollowPathController>().smoothSpeedChanges = false;
		GameObject wormhole = Node("WormholeEffects", flying.gameObject, typeof(MegaShapeFollow), typeof(FollowPathController));
		// The tag is used exactly as spelled here.
		wormhole.tag = "WormeholeEffects";
		wormhole.AddComponent<WorhmHoleEffectController>().Set("controlledSystems", new[] { Particles(wormhole, "Wormhole") });
		GameObject missions = Node("SideMissions", flying.gameObject, typeof(SideMissionGetBlocks), typeof(SideMissionMultiplier), typeof(SideMissionNoBlocks), typeof(SideMissionNoErrors), typeof(SideMissionPoints));
		// This side mission counts TypeA blocks, the ones the GameConfig above colours blue.
		missions.GetComponent<SideMissionGetBlocks>().Set("type", EntityController.EnergyTypes.TypeA);
		return flying.Set("sideMissionsRoot", missions);
	}

	/// <summary>The flight's HUD (shield, speed, pause), its briefing and the hit flashes; lit when the tunnel is.</summary>
	static GameObject FlyingView()
	{
		// The flight's HUD is a top-level canvas, built before the controllers and handed to the
		// flying phase as its UI root.
		GameObject ui = UI("UIFlying", null, typeof(Canvas));
		// The nested canvas with its own group and tween fades the HUD as one.
		GameObject view = UI("FlyingView", ui, typeof(Canvas), typeof(CanvasGroup));
		Tween<UITweenAlpha>(view, null, null);
		view.AddComponent<UIGamePhaseFlyingCoordinator>();

		GameObject shield = UI("Shield", view);
		UIShieldController shieldView = shield.AddComponent<UIShieldController>();
		Text title = Label(shield, "ShieldTitle", "ingame_shield");
		shieldView.positiveIcon = Picture(shield, "ShieldPositive", "Plus");
		shieldView.negativeIcon = Picture(shield, "ShieldNegative", "Minus");
		shieldView.shieldOnIcon = Picture(shield, "ShieldOn", "ShieldOn");
		shieldView.shieldOffIcon = Picture(shield, "ShieldOff", "ShieldOff");
		// The slider's fill image has no sprite.
		shieldView.shieldSlider = UI("ShieldBar", shield, typeof(Slider)).GetComponent<Slider>();
		shieldView.barFillImage = Picture(shieldView.shieldSlider.gameObject, "Fill", null);
		shieldView.shieldValueLabel = Label(shield, "ShieldValue", null);
		shieldView.allLabels = new[] { title, shieldView.shieldValueLabel };
		shieldView.Set("positiveTweenColor", Tween<UITweenColor>(shieldView.positiveIcon.gameObject, null, null))
			.Set("negativeTweenColor", Tween<UITweenColor>(shieldView.negativeIcon.gameObject, null, null))
			.Set("shieldTweenScale", Tween<UITweenScale>(shieldView.shieldOnIcon.gameObject, null, null));

		GameObject speed = UI("Speed", view);
		UISpeedController speedView = speed.AddComponent<UISpeedController>();
		speedView.leftStages = new Image[3];
		speedView.rightStages = new Image[3];
		for (int i = 0; i < 3; i++)
		{
			speedView.leftStages[i] = Picture(speed, "SpeedLeft" + (i + 1), null);
			speedView.rightStages[i] = Picture(speed, "SpeedRight" + (i + 1), null);
			// The filled stages are shown by GameConsole as "bar" lines giving fillAmount as a
			// percentage, e.g. 0.5 as 50%.
			speedView.leftStages[i].type = speedView.rightStages[i].type = Image.Type.Filled;
		}
		speedView.border = Picture(speed, "SpeedBorder", null);

		UIPauseController pause = UI("PauseControl", view).AddComponent<UIPauseController>();
		// The pause button's label key is "pause_title".
		pause.pauseButton = Button(pause.gameObject, "PauseButton", "pause_title", pause, "PauseButtonWasPressed");
		pause.pauseIcon = pause.pauseButton.GetComponent<Image>();
		// A pressed pause button is drawn at 1.1 times its size.
		pause.pressedScale = Vector3.one * 1.1f;

		// Info hangs off the outer canvas rather than FlyingView, so FlyingView's group alpha does
		// not hide it.
		GameObject info = UI("Info", ui, typeof(CanvasGroup));	// seen before the tunnel lights the view
		info.GetComponent<CanvasGroup>().alpha = 0f;
		Tween<UITweenAlpha>(info, null, null);
		GameObject briefing = UI("Briefing", info, typeof(CanvasGroup));
		UILocalize briefingText = Label(briefing, "BriefingText", null).gameObject.AddComponent<UILocalize>();
		GameObject completed = UI("SideCompleted", info, typeof(CanvasGroup));
		Label(completed, "SideCompletedText", "ingame_sidemission_completed");
		UIFlyingPhaseInfoController infoView = info.AddComponent<UIFlyingPhaseInfoController>();
		// Each game mode has three briefing keys, one array for survival and one for shooter.
		infoView.survivalInfoKeys = new[] { "ingame_info_survival_1", "ingame_info_survival_2", "ingame_info_survival_3" };
		infoView.shooterInfoKeys = new[] { "ingame_info_shooter_1", "ingame_info_shooter_2", "ingame_info_shooter_3" };
		infoView.Set("tweenAlpha", info.GetComponent<UITweenAlpha>()).Set("uiLocalize", briefingText).Set("briefingRoot", briefing.GetComponent<CanvasGroup>())
			.Set("sideCompletedRoot", completed.GetComponent<CanvasGroup>()).Set("continueMessageText", Label(view, "TapToContinue", "ingame_tap_to_continue"));

		GameObject vignette = UI("HitVignette", view, typeof(Image));
		// The hit vignette's alpha tween starts from 1.
		Tween<UITweenAlpha>(vignette, null, null).from = 1f;
		vignette.AddComponent<UIHitVignetteController>();
		UI("CollisionFlash", view, typeof(Image), typeof(UICollisionController));
		UI("ShootFlash", view, typeof(Image), typeof(UIShootFlashController));
		return ui;
	}
	#endregion

	static void Pause()
	{
		GameObject view = UI("UIPause", null, typeof(Canvas), typeof(CanvasGroup));
		// The pause canvas starts disabled with alpha 0, so GameConsole does not list it until its
		// controller brings it up.
		view.GetComponent<Canvas>().enabled = false;
		view.GetComponent<CanvasGroup>().alpha = 0f;
		UIPauseViewController controller = view.AddComponent<UIPauseViewController>();
		Label(view, "PauseTitle", "pause_title");
		Button(view, "ResumeButton", "pause_resume", controller, "ContinueButtonWasPressed");
		Button(view, "PauseRestartButton", "pause_restart", controller, "RestartButtonWasPressed");
		Button(view, "PauseMenuButton", "pause_menu", controller, "MenuButtonWasPressed");
	}

	static void GameOver()
	{
		GameObject view = UI("UIGameOver", null, typeof(Canvas), typeof(CanvasGroup), typeof(AudioSource));
		// Game over starts hidden the same way. Its AudioSource does not play on creation.
		view.GetComponent<Canvas>().enabled = false;
		view.GetComponent<CanvasGroup>().alpha = 0f;
		view.GetComponent<AudioSource>().playOnAwake = false;
		UIGameOverViewController controller = view.AddComponent<UIGameOverViewController>();
		Label(view, "GameOverTitle", "gameover_title");
		Label(view, "ScoreTitle", "gameover_score");
		Text score = Label(view, "ScoreValue", null);
		Label(view, "XPTitle", "gameover_xp");
		Text xp = Label(view, "XPValue", null);
		// The "RankTitle" label is what the controller gets as `rankLabel`.
		Text rank = Label(view, "RankTitle", "gameover_rank");
		Text rankValue = Label(view, "RankValue", null);
		Button(view, "RestartButton", "gameover_restart", controller, "RestartButtonWasPressed");
		Button(view, "MenuButton", "gameover_menu", controller, "MenuButtonWasPressed");
		controller.Set("experienceValue", xp).Set("scoreValue", score).Set("rankLabel", rank).Set("rankValueLabel", rankValue);
	}

	#region Prefabs
	static GameObject Spline()
	{
		GameObject go = new GameObject("Spline");
		MegaShape shape = go.AddComponent<MegaShape>();
		MegaSpline spline = new MegaSpline();
		// The 80 knots lie on the Z axis, 100 apart, from 0 to 7900, so the path runs straight
		// ahead.
		for (int i = 0; i < 80; i++) spline.knots.Add(new MegaKnot { p = new Vector3(0f, 0f, i * 100f) });
		shape.splines.Add(spline);
		return go;
	}

	/// <summary>A shot: it rides the path at the craft's place around the tunnel.</summary>
	static GameObject Bullet()
	{
		GameObject go = new GameObject("Bullet", typeof(MegaShapeFollow), typeof(BoxCollider));
		go.tag = "Bullet";
		BoxCollider collider = go.GetComponent<BoxCollider>();
		collider.isTrigger = true;
		// The bullet's collider sits at the same 3.5-below-the-path offset as the hull, so a shot
		// travels where the craft is.
		collider.center = new Vector3(0f, -LaneRadius, 0f);
		collider.size = Vector3.one * 0.8f;
		// The blue and red meshes are children holding a MeshRenderer each, handed to the bullet
		// controller.
		go.AddComponent<BulletController>().Set("blueMesh", Node("BlueMesh", go, typeof(MeshRenderer))).Set("redMesh", Node("RedMesh", go, typeof(MeshRenderer)));
		return go;
	}

	/// <summary>The tunnel's piece of a flight: extruded along the trail, it lights up when the flight begins.</summary>
	static GameObject TunnelNode(Mesh quad)
	{
		GameObject go = new GameObject("TunnelNode", typeof(MeshFilter), typeof(MeshRenderer));
		// The node uses the shared quad and a fresh, empty material.
		go.GetComponent<MeshFilter>().sharedMesh = quad;
		go.GetComponent<MeshRenderer>().sharedMaterial = new Material();
		TunnelController tunnel = go.AddComponent<TunnelController>();
		// When the node's alpha tween ends, it calls `ColorFadingDidFinished` on its
		// TunnelController.
		Tween<UITweenAlpha>(go, tunnel, "ColorFadingDidFinished");
		return go;
	}

	/// <summary>An entity of one lane: its trail, and its block at the lane's place around the tunnel,
	/// with one mesh per kind and a trigger that reports contacts.</summary>
	static GameObject Entity(int lane, Mesh quad)
	{
		// The D2 format pads the lane number, so lane 3 becomes "entity03".
		GameObject go = new GameObject(string.Format("entity{0:D2}", lane));
		EntityController entity = go.AddComponent<EntityController>();
		GameObject trail = Node("Trail", go, typeof(MeshFilter), typeof(MeshRenderer));
		trail.GetComponent<MeshFilter>().sharedMesh = quad;
		GameObject obstacle = Node("Obstacle", go);
		GameObject block = Node("Block", obstacle, typeof(BoxCollider), typeof(EntityCollisionDelegate));
		// For lane 0, the angle is (0 - 2) * 30 = -60 degrees in radians.
		float angle = (lane - (Lanes - 1) / 2f) * LaneStep * Mathf.Deg2Rad;
		// The sine and cosine are negated so the block hangs below the path. Lane 0 lands at about
		// (3.03, -1.75), lane 4 at (-3.03, -1.75).
		block.transform.localPosition = new Vector3(-LaneRadius * Mathf.Sin(angle), -LaneRadius * Mathf.Cos(angle), 0f);
		BoxCollider collider = block.GetComponent<BoxCollider>();
		collider.isTrigger = true;
		// The block's 1.2 trigger is larger than the 0.6 hull and the 0.8 bullet.
		collider.size = Vector3.one * 1.2f;
		foreach (string mesh in new[] { "genericMesh", "typedMesh", "speedBoosterMesh", "specialMesh", "shieldMesh" })
		{
			GameObject part = Node(mesh, block, typeof(MeshRenderer));
			// Every mesh part starts inactive. GameConsole lists an entity as ahead only once one
			// of its block's renderers is active.
			part.SetActive(false);
			entity.Set(mesh, part);
		}
		// The obstacle's transform, not the block's, is handed over as `obstacleMeshXform`.
		entity.Set("trailObject", trail).Set("obstacleMeshXform", obstacle.transform).Set("explosionFX", Particles(go, "Explosion"));
		return go;
	}
	#endregion
}
