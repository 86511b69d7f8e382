/*
 * Runs the flying phase as a chain of notifications and timers. Prepare instantiates the rendering
 * node, may pick a side mission and announces FlyingPhaseWillBegin; a
 * ControlledSplineHasBeenCreated event then starts the path probe and wormhole followers and
 * announces FlyingPhaseDidBegan, and TunnelActivated starts gameplay, sets spawn flags from how
 * many flying phases have been played and schedules EndGameplay. When EntitiesManager reports
 * spawning has ended, it sets speed state 2, announces FlyingPhaseWillEnd and requests the Repair
 * phase after phaseEndDuration unless the game is over. A consumed shield instead stops the speed
 * controller, and the DidStop handler marks the game over and announces FlyingGameplayIsOver.
 * Cleanup tears everything down and announces FlyingPhaseDidEnded.
 */
using UnityEngine;
using System.Collections;

public class GamePhaseFlyingController: GamePhaseController 
{
	#region notifications
	public static readonly string FlyingPhaseWillBeginNotification = "FlyingPhaseWillBegin";
	public static readonly string FlyingPhaseDidBeganNotification = "FlyingPhaseDidBegan";
	public static readonly string FlyingPhaseWillEndNotification = "FlyingPhaseWillEnd";
	public static readonly string FlyingPhaseDidEndedNotification = "FlyingPhaseDidEnded";
	public static readonly string FlyingGameplayWillBeginNotification = "FlyingGameplayWillBegin";
	public static readonly string FlyingGameplayWillEndNotification = "FlyingGameplayWillEnd";
	/// <summary>
	/// WillOver goes out when the shield is consumed, before the stop completes; IsOver is
	/// published by EndGameplay once GameIsOver is set.
	/// </summary>
	public static readonly string FlyingGameplayWillOverNotification = "FlyingGameplayWillOver";
	public static readonly string FlyingGameplayIsOverNotification = "FlyingGameplayIsOver";
	public static readonly string SpawningFlagChangedNotification = "SpawningFlagChanged";
	#endregion

	#region inspector fields
	public GameObject renderingNodePrefab;
	#endregion

	#region actual factors
	/// <summary>
	/// Gameplay length is initialDuration plus incrementDuration per flying phase already played,
	/// capped at maximumDuration; see BeginGameplay.
	/// </summary>
	public float initialDuration = 30.0f;
	public float incrementDuration = 10.0f;
	public float maximumDuration = 120.0f;
	/// <summary>
	/// Seconds over which speed and music stop after the shield is consumed; the flying camera's
	/// grayscale fade reads the same value.
	/// </summary>
	public float gameoverDuration = 1.0f;
	/// <summary>
	/// Delay between FlyingPhaseWillEnd and the Repair request, also used as the music fade-out
	/// length.
	/// </summary>
	public float phaseEndDuration = 3.0f;

	private float		   spawnEntitiesDelay = 3.0f;
	/// <summary>
	/// Follow speeds passed to StartFollow for the path probe and wormhole effects in
	/// ProcessGamePhaseSetup.
	/// </summary>
	public float		   tunnelGenerationSpeed = 6.0f;
	public float		   wormholeGenerationSpeed = 3.0f;
	#endregion	

	#region members
	/// <summary>
	/// Recomputed in BeginGameplay each phase; only the special-obstacle flag can also be set from
	/// outside.
	/// </summary>
	private bool	  	   canSpawnObstacles = false;
	private bool     	   canSpawnSpeedbosters = false;
	private bool	  	   canSpawnSpecialObstacles = false;
	private bool	  	   canSpawnProtectionObstacles = false;

	private GameplayController gameplayController =  null;
	private GameObject         renderingNode = null;
	private FollowPathController  playerFollowController = null;
	private FollowPathController  pathProbeFollowController = null;
	private FollowPathController  wormholeEffectFollowController = null;

	/// <summary>
	/// Set in BeginGameplay; it stays 0 until gameplay has begun for the first time.
	/// </summary>
	private float 		   overallDuration = 0f;
	private MusicFader 	   musicFader = null;
	
	private ChildComponentList<SideMission> sideMissions = null;
	/// <summary>
	/// Set only when ChooseSideMission starts one, and cleared when spawning ends while the game is
	/// still running.
	/// </summary>
	private SideMission					    currentSideMission = null;
	
	[SerializeField] 
	private GameObject	   sideMissionsRoot = null;
	#endregion

	#region properties
	public float SpawnEntitiesDelay { get { return spawnEntitiesDelay; } }
	public bool CanSpawnObstacles { get { return canSpawnObstacles; } }
	public bool CanSpawnSpeedbosters { get { return canSpawnSpeedbosters; } }
	public bool CanSpawnProtectionObstacles { get { return canSpawnProtectionObstacles; } }
	public bool CanSpawnSpecialObstacles { get { return canSpawnSpecialObstacles; } 
		// Publishes SpawningFlagChanged on every assignment, even when the value is unchanged.
		set { 
			canSpawnSpecialObstacles = value; 
			NotificationCenter.DefaultCenter.PublishNotification (new Notification(this, SpawningFlagChangedNotification));
		} 
	}
	public float OverallDuration { get { return overallDuration; } }
	#endregion

	#region mono overrides
	public override void Awake()
	{
		base.Awake();
		phase = GameplayController.GamePhases.Flying;
		// These subscriptions last for the object's lifetime; the pause and resume ones are added
		// per phase in Prepare and removed in Cleanup.
		SubscribeToNotifications();
	}
	#endregion

	public override void Initialize()
	{
		base.Initialize();
		
		// A missing tagged object leaves its follow controller null, and every later use of these
		// three controllers is skipped when null.
		GameObject gobj = GameObject.FindGameObjectWithTag("Player");
		if (gobj != null)
			playerFollowController = gobj.GetComponent<FollowPathController>();

		gobj = GameObject.FindGameObjectWithTag("PathProbe");
		if (gobj != null)
			pathProbeFollowController = gobj.GetComponent<FollowPathController>();

		gobj = GameObject.FindGameObjectWithTag("WormeholeEffects");
		if (gobj != null)
			wormholeEffectFollowController = gobj.GetComponent<FollowPathController>();	
	
		gameplayController = GameplayController.SharedInstance;
		musicFader = GetComponent<MusicFader>();
		
		sideMissions = new ChildComponentList<SideMission> ( sideMissionsRoot, true );
	}

	public override void Prepare()
	{		
		base.Prepare();

		NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;
		notificationCenter.AddSubscriber (GameplayController.GameHasBeenPausedNotification, this, "GameHasBeenPausedEvent");
		notificationCenter.AddSubscriber (GameplayController.GameHasBeenResumedNotification, this, "GameHasBeenResumedEvent");

		// StartCoroutine runs the bootstrap synchronously up to its first yield, so the node, side
		// mission and WillBegin notification are done before Prepare returns.
		StartCoroutine(ProcessGamePhaseBoostrap());
	}

	public override void Activate()
	{
		base.Activate();

		if (playerFollowController != null)
		{
			playerFollowController.StartFollow(2.0f);
			playerFollowController.StartTrackingSpeed();
		}

		if (gameplayController != null)
			gameplayController.SpeedController.SetActualState(2, false);
	}

	public override void Cleanup()
	{
		base.Cleanup();

		// DestroyImmediate removes the node in this frame, before FlyingPhaseDidEnded is published
		// below.
		if (renderingNode != null)
		{
			DestroyImmediate (renderingNode);
			renderingNode = null;
		}

		if (pathProbeFollowController != null)
			pathProbeFollowController.StopFollow();

		if (wormholeEffectFollowController != null)
			wormholeEffectFollowController.StopFollow();
		
		if (playerFollowController != null)
			playerFollowController.StopFollow();
		
		NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;
		notificationCenter.RemoveSubscriber (GameplayController.GameHasBeenPausedNotification, this, "GameHasBeenPausedEvent");
		notificationCenter.RemoveSubscriber (GameplayController.GameHasBeenResumedNotification, this, "GameHasBeenResumedEvent");

		// Published last, after the followers stop; the flying camera ends FOV tracking and clears
		// its wormhole particles on it.
		Notification notification = new Notification(this, FlyingPhaseDidEndedNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
	}
	#region subscriptions
	void SubscribeToNotifications()
	{
		NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;	
		notificationCenter.AddSubscriber (PathController.ControlledSplineHasBeenCreatedNotification, this, "ControlledSplineHasBeenCreatedEvent");
		notificationCenter.AddSubscriber (TunnelController.TunnelActivatedNotification, this, "TunnelActivatedEvent");
		notificationCenter.AddSubscriber (EntitiesManager.DidEndedSpawningEntitiesNotification, this, "DidEndedSpawningEntitiesEvent");
		notificationCenter.AddSubscriber (ShieldController.ShieldHasBeenConsumedNotification, this, "ShieldHasBeenConsumedEvent");
		notificationCenter.AddSubscriber (SpeedController.DidStopNotification, this, "DidStopEvent");
		notificationCenter.AddSubscriber (EntitiesManager.DidSpawnCubeNotification, this, "DidSpawnCube");
		notificationCenter.AddSubscriber (ProtectionController.ProtectionStatusDidChangedNotification, this, "ProtectionStatusDidChangedEvent");
	}

	void ControlledSplineHasBeenCreatedEvent(Notification notification)
	{
		// Setup and music start only once the spline exists; each such notification runs the setup
		// again.
		StartCoroutine(ProcessGamePhaseSetup());
		musicFader.Play (1.0f);
	}

	void TunnelActivatedEvent(Notification notification)
	{
		BeginGameplay();
	}
		
	void DidEndedSpawningEntitiesEvent(Notification notification)
	{
		// Skipped once the game is over, so a game-over run never announces the phase ending or
		// requests Repair.
		if (gameplayController.GameIsOver == false)
		{
			gameplayController.SpeedController.SetActualState(2, true);
				
			if (currentSideMission)
			{
				currentSideMission.StopBehaviour();
				currentSideMission = null;
			}

			Notification phaseWillEndNotification = new Notification (this, FlyingPhaseWillEndNotification);
			NotificationCenter.DefaultCenter.PublishNotification(phaseWillEndNotification);

			// Music fades over the same phaseEndDuration after which ExecutePhaseChange runs, 3 s
			// with the default.
			musicFader.Stop (phaseEndDuration);
			
			Invoke("ExecutePhaseChange", phaseEndDuration);
		}
	}

	void ShieldHasBeenConsumedEvent(Notification notification)
	{
		// Speed is brought to a stop over gameoverDuration; DidStopEvent then handles the end of
		// gameplay.
		gameplayController.SpeedController.Stop(true, gameoverDuration);

		musicFader.Stop (gameoverDuration);

		Notification gameoverNotification = new Notification (this, FlyingGameplayWillOverNotification);
		NotificationCenter.DefaultCenter.PublishNotification(gameoverNotification);
	}

	void DidStopEvent(Notification notification)
	{
		// Cancels the BeginGameplay timer so EndGameplay is not published a second time when it
		// would have expired.
		CancelInvoke("EndGameplay");

		gameplayController.GameIsOver = true;
		EndGameplay();
	}

	void GameHasBeenPausedEvent(Notification notification)
	{
		// Pause and protection both write this volume, so whichever notification arrives last
		// decides it; resuming during protection sets it back to 1.0.
		if (musicFader != null)
			musicFader.SetVolume(0.1f);
	}

	void GameHasBeenResumedEvent(Notification notification)
	{
		if (musicFader != null)
			musicFader.SetVolume(1.0f);
	}

	void ProtectionStatusDidChangedEvent(Notification notification)
	{
		ProtectionController protectionController = (ProtectionController)notification.Publisher;
		if (protectionController != null && musicFader != null) 
			musicFader.SetVolume(protectionController.IsActive ? 0.1f : 1.0f);
	}

	void BeginGameplay()
	{
		AppManager.GameModes gameMode = AppManager.DefaultManager.CurrentGameMode;
		int state = (gameMode == AppManager.GameModes.Shooter) ? 1 : 0;
		gameplayController.SpeedController.SetActualState(state, true);

		if (pathProbeFollowController != null)
			pathProbeFollowController.StartTrackingSpeed();

		if (wormholeEffectFollowController != null)
			wormholeEffectFollowController.StartTrackingSpeed();
		
		// Example: after 2 played flying phases, 30 + 2 × 10 = 50 s; from 9 on, 30 + 90 reaches
		// the 120 s cap.
		overallDuration = initialDuration + gameplayController.PlaythroughFlyingPhaseTimes * incrementDuration;
		if (overallDuration > maximumDuration)
			overallDuration = maximumDuration;
		
		// By count: 0 adds no extra spawns, 1 adds speed boosters in Survival or protection
		// obstacles in Shooter, and 2 or more also adds obstacles.
		canSpawnSpeedbosters = gameplayController.PlaythroughFlyingPhaseTimes >= 1 && gameMode == AppManager.GameModes.Survival;
		canSpawnObstacles = gameplayController.PlaythroughFlyingPhaseTimes >= 2;	
		canSpawnProtectionObstacles = gameplayController.PlaythroughFlyingPhaseTimes >= 1 && gameMode == AppManager.GameModes.Shooter;

		Notification notification = new Notification (this, FlyingGameplayWillBeginNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
		
		// Fires after overallDuration unless DidStopEvent cancels it first.
		Invoke("EndGameplay", overallDuration);
	}
		
	void EndGameplay()
	{
		// With the game still running this announces a normal end; after DidStopEvent has set
		// GameIsOver it announces game over.
		string notificationName = (gameplayController.GameIsOver == false) ? FlyingGameplayWillEndNotification : FlyingGameplayIsOverNotification;
		
		Notification notification = new Notification (this, notificationName);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
	}

	void ExecutePhaseChange()
	{
		// Rechecked because the game may have ended during the phaseEndDuration wait.
		if (gameplayController.GameIsOver == false)
			gameplayController.RequestGamePhaseChange(GameplayController.GamePhases.Repair);
	}

	void ChooseSideMission()
	{
		
		// Side missions run only in Survival and only once the count reaches 3; the index is drawn
		// uniformly from all list entries.
		if (AppManager.DefaultManager.CurrentGameMode == AppManager.GameModes.Survival)
		{
			if (gameplayController.PlaythroughFlyingPhaseTimes < 3)
				return;

			int index = UnityEngine.Random.Range(0, sideMissions.Count);
			currentSideMission = sideMissions[index];
			currentSideMission.Controller = this;
			currentSideMission.StartBehaviour();
		}

	}

	void DidSpawnCube()
	{
		// Unity's object test treats an unset reference as false, so cubes spawned before
		// Initialize are not counted.
		if (!gameplayController) return;
		gameplayController.FlyingBlocksSpawnedLastTime++;
	}
	#endregion

	#region helpers
	IEnumerator ProcessGamePhaseBoostrap()
	{
		renderingNode = Instantiate(renderingNodePrefab, Vector3.zero, Quaternion.identity) as GameObject;
		if (renderingNode != null) renderingNode.transform.parent = this.transform;
		
		ChooseSideMission();
		// Zeroed before FlyingPhaseWillBegin goes out, so the count covers only cubes spawned in
		// this flying phase.
		gameplayController.FlyingBlocksSpawnedLastTime = 0;

		Notification notification = new Notification(this, FlyingPhaseWillBeginNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
		
		yield return new WaitForEndOfFrame();
	}

	IEnumerator ProcessGamePhaseSetup()
	{
		if (pathProbeFollowController != null)
			pathProbeFollowController.StartFollow(tunnelGenerationSpeed);

		if (wormholeEffectFollowController != null)
			wormholeEffectFollowController.StartFollow(wormholeGenerationSpeed);

		// Published after both followers start; the flying camera begins FOV tracking on it.
		Notification notification = new Notification(this, FlyingPhaseDidBeganNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);

		yield return new WaitForEndOfFrame();
	}
	#endregion
}
