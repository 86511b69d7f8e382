/*
 * Drives a play session. It owns the speed, shield, score, experience and protection components
 * and switches between child phase controllers through a fade chain: a request fades in, the end
 * of the fade-in cleans up the old phase and prepares the new one, the new phase's "will begin"
 * notification triggers a fade-out, and the end of the fade-out deactivates the old phase and
 * activates the new one. Collision, tap and pause notifications are turned into score, shield,
 * speed and bullet actions, depending on the game mode (Survival or Shooter). Pausing and freezing
 * animate Time.timeScale with a single coroutine stored in pauseAnimation, and taps are ignored
 * while it runs.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Controller principal. Gestiona todos los sistemas del juego.
/// </summary>
public class GameplayController : MonoBehaviour
{
    /// <summary>
    /// RequestGamePhaseChange accepts only values from Setup to Demo by numeric order, so None is
    /// rejected and any new phase must keep inside that range.
    /// </summary>
    public enum GamePhases
    {
        None = 0,
        Setup,
        Flying,
        Repair,
        Demo
    }

    /// <summary>
    /// Assigned in Awake; the phase controllers read it in Initialize, which Start calls.
    /// </summary>
    public static GameplayController SharedInstance;

    public static readonly string GameHasBeenPausedNotification = "GameHasBeenPaused";
    public static readonly string GameHasBeenResumedNotification = "GameHasBeenResumed";
    public static readonly string GameHasBeenFreezedNotification = "GameHasBeenFreezed";
    public static readonly string GameHasBeenUnfreezedNotification = "GameHasBeenUnfreezed";

    private SpeedController speedController;
    private ShieldController shieldController;
    private ScoreController scoreController;
    private ExperienceController experienceController;
    private ProtectionController protectionController;

    /// <summary>
    /// Both counters are set to -1 by BeginGameplay and raised on each request for their phase, so
    /// the first Flying request brings playthroughFlyingPhaseTimes to 0.
    /// </summary>
    private int playthroughFlyingPhaseTimes;
    private int playthroughRepairPhaseTimes;

    private int flyingBlocksSpawnedLastTime;
    private bool gameIsOver;
    private bool onPause;
    /// <summary>
    /// Set while a time-scale animation runs, and also by any pause toggle; while it is true,
    /// GestureOnTapEvent ignores taps.
    /// </summary>
    private bool disableTouchInput;
    private bool onFreeze;
    /// <summary>
    /// The running time-scale coroutine; each new animation stops it first, so two coroutines never
    /// write Time.timeScale at once.
    /// </summary>
    private Coroutine pauseAnimation;

    /// <summary>
    /// The phase that BeginGameplay requests; with None the range check rejects it and no phase
    /// starts.
    /// </summary>
    public GamePhases startPhase = GamePhases.None;
    
    [SerializeField]
    private UIFadeController fadeController = null;

    [SerializeField]
    private BulletsManager bulletsManager = null;
    
    private ChildComponentList<GamePhaseController> gamePhases;
    /// <summary>
    /// nextPhase is set by a request, read by the "will begin" handlers to get the fade-out time,
    /// and moved into currentPhase when the fade-out finishes.
    /// </summary>
    private GamePhaseController currentPhase;
    private GamePhaseController nextPhase;

    /// <summary>
    /// Fraction of the screen height below which a Survival tap toggles the shield.
    /// </summary>
    [SerializeField]
    private float validHeight = 0.88f;
    /// <summary>
    /// Seconds the Shooter protection pickup lasts before DeactivateProtection runs.
    /// </summary>
    [SerializeField]
    private float protectionDuration = 5.0f;
    /// <summary>
    /// Bullet hits since the last multiplier push; a player collision in Shooter mode sets it back
    /// to 0.
    /// </summary>
    private int entitiesHits;

    public SpeedController SpeedController
    {
        get { return speedController; }
    }

    public ShieldController ShieldController
    {
        get { return shieldController; }
    }

    public ScoreController ScoreController
    {
        get { return scoreController; }
    }

    public ExperienceController ExperienceController
    {
        get { return experienceController; }
    }

    public ProtectionController ProtectionController
    {
        get { return protectionController; }
    }

    public int PlaythroughFlyingPhaseTimes
    {
        get { return playthroughFlyingPhaseTimes; }
    }

    public int PlaythroughRepairPhaseTimes
    {
        get { return playthroughRepairPhaseTimes; }
    }

    public int FlyingBlocksSpawnedLastTime
    {
        get { return flyingBlocksSpawnedLastTime; }
        set { flyingBlocksSpawnedLastTime = value; }
    }

    public bool GameIsOver
    {
        get { return gameIsOver; }
        set { gameIsOver = value; }
    }

    /// <summary>
    /// True only in Shooter mode and only while the protection component reports that it is active.
    /// </summary>
    public bool ProtectionIsActive
    {
        get
        {
            AppManager.GameModes gameMode = AppManager.DefaultManager.CurrentGameMode;
            return gameMode == AppManager.GameModes.Shooter && protectionController.IsActive;
        }
    }

    public void Awake()
    {
        // Subscribing in Awake means notifications published during other objects' Start are
        // already received.
        SharedInstance = this;

        SubscribeToNotifications();

        currentPhase = null;
        nextPhase = null;

        speedController = GetComponent<SpeedController>();

        shieldController = GetComponent<ShieldController>();

        scoreController = GetComponent<ScoreController>();

        experienceController = GetComponent<ExperienceController>();

        protectionController = GetComponent<ProtectionController>();

        // The phase list comes from this object's children; getGamePhaseController searches it by
        // Phase.
        gamePhases = new ChildComponentList<GamePhaseController>(gameObject, true);
    }

    public void Start()
    {
        foreach (GamePhaseController gamePhase in gamePhases)
        {
            if (gamePhase != null)
            {
                gamePhase.Initialize();
            }
        }

        // BeginGameplay runs 0.2 s later, after each phase has been initialized.
        Invoke("BeginGameplay", 0.2f);
    }

    public void OnApplicationPause(bool paused)
    {
        // currentPhase is still null until the first phase has finished its fade.
        if (paused && onPause == false && currentPhase != null && currentPhase.Phase == GamePhases.Flying)
        {
            // Uses the non-animated branch, so Time.timeScale becomes 0 at once instead of over an
            // animation.
            TogglePauseState(false);
        }
    }

    /// <summary>
    /// Starts a phase change: it updates the counters and the shield for the target phase, stores
    /// the target's controller in nextPhase, and starts the fade-in whose end leads to
    /// FadeInAnimationDidFinishedEvent.
    /// </summary>
    public void RequestGamePhaseChange(GamePhases phase)
    {
        if (phase >= GamePhases.Setup && phase <= GamePhases.Demo)
        {
            Debug.Log(">>>[RequestGamePhaseChange]: phase = " + phase + " - currentPhase = " + currentPhase);

            if (currentPhase != null)
            {
                // Skipped on the first request, when no phase is running yet.
                experienceController.CompletedPhase();
            }

            if (phase == GamePhases.Flying)
            {
                playthroughFlyingPhaseTimes += 1;
            }

            if (phase == GamePhases.Repair)
            {
                playthroughRepairPhaseTimes += 1;

                // Each entry into Repair raises the shield by 0.1 through the shield controller.
                shieldController.IncreaseByPhaseChange(0.1f);
            }

            nextPhase = getGamePhaseController(phase);
            fadeController.ExecuteFadeIn(nextPhase.transitionParams.inTime);
        }
    }

    public void ResumeGame()
    {
        // Does nothing unless the game is paused, so it cannot act as a pause.
        if (onPause)
        {
            TogglePauseState(true);
        }
    }

    public void FreezeGame()
    {
        AppManager.GameModes gameMode = AppManager.DefaultManager.CurrentGameMode;

        // Survival can always freeze; Shooter can freeze only while playthroughFlyingPhaseTimes is
        // below 1, meaning before or during the first Flying phase (values -1 and 0).
        bool canFreeze = gameMode == AppManager.GameModes.Survival || (gameMode == AppManager.GameModes.Shooter && playthroughFlyingPhaseTimes < 1);

        if (canFreeze && onFreeze == false)
        {
            onFreeze = true;

            // Kept, so the next time-scale animation stops this one instead of fighting it.
            if (pauseAnimation != null) StopCoroutine(pauseAnimation);
            pauseAnimation = StartCoroutine(PauseGameAnimated(0.3f, onFreeze));

            NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, GameHasBeenFreezedNotification));
        }
    }

    /// <summary>
    /// Resets all session flags and counters, applies the current user's rank to score and shield
    /// when a user exists, and requests startPhase.
    /// </summary>
    private void BeginGameplay()
    {
        disableTouchInput = false;
        onPause = false;
        gameIsOver = false;
        onFreeze = false;
        entitiesHits = 0;
        playthroughFlyingPhaseTimes = -1;
        playthroughRepairPhaseTimes = -1;

        UserProfile user = UserProfilesCoordinator.DefaultCoordinator.CurrentUser;
        if (user != null)
        {
            scoreController.ApplyRank(user.UserRank);
            shieldController.ApplyRank(user.UserRank);
        }

        RequestGamePhaseChange(startPhase);
    }

    /// <summary>
    /// Flips the pause flag, publishes the matching pause or resume notification, and then either
    /// animates the time scale or sets it to 0 at once.
    /// </summary>
    private void TogglePauseState(bool animated)
    {
        onPause = !onPause;
        string notificationName = onPause ? GameHasBeenPausedNotification : GameHasBeenResumedNotification;
        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, notificationName));

        // In the non-animated branch no coroutine clears this flag, so taps stay ignored until a
        // later animation finishes.
        disableTouchInput = true;

        if (animated)
        {
            if (pauseAnimation != null) StopCoroutine(pauseAnimation);
            pauseAnimation = StartCoroutine(PauseGameAnimated(0.3f, onPause));
        }
        else
        {
            // This branch always writes 0, so it is used only to pause; the only caller passing
            // false is OnApplicationPause.
            if (pauseAnimation != null) StopCoroutine(pauseAnimation);
            Time.timeScale = 0.0f;
        }
    }

    /// <summary>
    /// The names passed here are handler methods of this class, looked up by string, so renaming a
    /// handler requires changing its string here.
    /// </summary>
    private void SubscribeToNotifications()
    {
        NotificationCenter center = NotificationCenter.DefaultCenter;
        center.AddSubscriber(EntityController.EntityDidCollideWithPlayerNotification, this, "EntityDidCollideWithPlayerEvent");
        center.AddSubscriber(EntityController.EntityDidCollideWithBulletNotification, this, "EntityDidCollideWithBulletEvent");
        center.AddSubscriber(ExtruderController.ExtruderWillAddSectionNotification, this, "ExtruderWillAddSectionEvent");
        center.AddSubscriber(InputController.GestureOnTapNotification, this, "GestureOnTapEvent");
        center.AddSubscriber(UIFadeController.FadeInAnimationDidFinishedNotification, this, "FadeInAnimationDidFinishedEvent");
        center.AddSubscriber(UIFadeController.FadeOutAnimationDidFinishedNotification, this, "FadeOutAnimationDidFinishedEvent");
        center.AddSubscriber(GamePhaseFlyingController.FlyingGameplayWillBeginNotification, this, "FlyingPhaseWillBeginEvent");
        center.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
        center.AddSubscriber(GamePhaseFlyingController.FlyingGameplayWillEndNotification, this, "FlyingGameplayWillEndEvent");
        center.AddSubscriber(GamePhaseRepairController.RepairPhaseWillBeginNotification, this, "RepairPhaseWillBeginEvent");
        center.AddSubscriber(GamePhaseSetupController.SetupPhaseWillBeginNotification, this, "SetupPhaseWillBeginEvent");
        center.AddSubscriber(GamePhaseDemoController.DemoPhaseWillBeginNotification, this, "DemoPhaseWillBeginEvent");
        center.AddSubscriber(UIPauseController.PauseButtonWasPressedNotification, this, "PauseButtonWasPressedEvent");
        center.AddSubscriber(SideMission.SideMissionCompletedEvent, this, "SideMissionComplete");
    }

    private void ExtruderWillAddSectionEvent(Notification notification)
    {
        // Each extruder section adds 1 point.
        scoreController.IncrementPoints(1);
    }

    private void EntityDidCollideWithPlayerEvent(Notification notification)
    {
        AppManager.GameModes gameMode = AppManager.DefaultManager.CurrentGameMode;
        // A direct cast, so the publisher of this notification must be an EntityController.
        EntityController controller = (EntityController)notification.Publisher;
        if (controller != null)
        {
            switch (gameMode)
            {
                case AppManager.GameModes.Survival:
                    ProcessSurvivalModeCollisions(controller);
                    break;
                case AppManager.GameModes.Shooter:
                    ProcessShooterModeCollisions(controller);
                    break;
            }
        }
    }

    /// <summary>
    /// Each bullet hit plays the explosion, adds 20 points, and on every 10th hit pushes the score
    /// multiplier and restarts the count.
    /// </summary>
    private void EntityDidCollideWithBulletEvent(Notification notification)
    {
        EntityController controller = (EntityController)notification.Publisher;
        if (controller != null)
        {
            controller.PlayExplosionEffect();

            scoreController.UpdateScore(20);

            entitiesHits += 1;
            if (entitiesHits >= 10)
            {
                scoreController.PushMultiplier();
                entitiesHits = 0;
            }
        }
    }

    private void GestureOnTapEvent(GestureTapNotification notification)
    {
        if (onPause || disableTouchInput)
        {
            return;
        }

        // While frozen, a tap only unfreezes, over 0.1 s, and does nothing else.
        if (onFreeze)
        {
            onFreeze = false;

            if (pauseAnimation != null) StopCoroutine(pauseAnimation);
            pauseAnimation = StartCoroutine(PauseGameAnimated(0.1f, onFreeze));

            NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, GameHasBeenUnfreezedNotification));
        }
        else
        {
            AppManager.GameModes gameMode = AppManager.DefaultManager.CurrentGameMode;
            Vector2 position = notification.TapPosition;
            if (gameMode == AppManager.GameModes.Survival)
            {
                if (currentPhase.Phase == GamePhases.Flying && shieldController != null)
                {
                    // Example: with a screen height of 1920 and validHeight 0.88 the limit is
                    // 1689.6, so only taps with y below that toggle the shield.
                    float height = Screen.height * validHeight;
                    if (position.y < height)
                    {
                        shieldController.ToggleShieldMode();
                    }
                }
            }
            else if (gameMode == AppManager.GameModes.Shooter)
            {
                // Example: on a screen 1080 wide, taps with x below 540 shoot blue and all others
                // shoot red.
                float width = Screen.width * 0.5f;
                ShootBullet(position.x < width);
            }
        }
    }

    private void PauseButtonWasPressedEvent(Notification notification)
    {
        TogglePauseState(true);
    }

    /// <summary>
    /// Does nothing without a bullets manager or outside Shooter mode.
    /// </summary>
    private void ShootBullet(bool isBlueBullet)
    {
        AppManager.GameModes gameMode = AppManager.DefaultManager.CurrentGameMode;
        if (bulletsManager == null || gameMode != AppManager.GameModes.Shooter)
        {
            return;
        }

        if (isBlueBullet)
        {
            bulletsManager.ShootBlueBullet();
        }
        else
        {
            bulletsManager.ShootRedBullet();
        }
    }

    /// <summary>
    /// Animates Time.timeScale from 1 to 0 when status is true, or from 0 to 1 when it is false,
    /// over duration real seconds, with touch input disabled until it ends.
    /// </summary>
    private IEnumerator PauseGameAnimated(float duration, bool status)
    {
        disableTouchInput = true;

        float elapsed = 0.0f;
        float a0 = status ? 1.0f : 0.0f;
        float a1 = status ? 0.0f : 1.0f;

        while (elapsed < duration)
        {
            // Unscaled delta is needed because the scaled delta drops to zero as the time scale
            // approaches 0.
            elapsed += Time.unscaledDeltaTime;

            float percentComplete = elapsed / duration;
            // Mathf.Lerp clamps its fraction to 1, so the last frame lands exactly on a1 even when
            // elapsed overshoots duration.
            float value = Mathf.Lerp(a0, a1, percentComplete);

            Time.timeScale = value;

            yield return null;
        }

        disableTouchInput = false;
    }

    /// <summary>
    /// The first half of a phase change: with the screen covered, the old phase cleans up and the
    /// new one prepares; the new phase then publishes its own "will begin" notification.
    /// </summary>
    private void FadeInAnimationDidFinishedEvent(Notification notification)
    {
        Debug.Log("[FadeInAnimationDidFinishedEvent]: currentPhase = " + currentPhase + " - nextPhase = " + nextPhase);

        if (currentPhase != null)
        {
            currentPhase.Cleanup();
        }

        if (nextPhase != null)
        {
            nextPhase.Prepare();
        }
    }

    /// <summary>
    /// The last step of a phase change: the old phase is deactivated before the new one is
    /// activated, and nextPhase is cleared.
    /// </summary>
    private void FadeOutAnimationDidFinishedEvent(Notification notification)
    {
        Debug.Log("[FadeOutAnimationDidFinishedEvent]: currentPhase = " + currentPhase + " - nextPhase = " + nextPhase);

        if (currentPhase != null)
        {
            currentPhase.Deactivate();
        }

        currentPhase = nextPhase;
        nextPhase = null;

        if (currentPhase != null)
        {
            currentPhase.Activate();
        }
    }

    private void FlyingPhaseDidBeganEvent(Notification notification)
    {
        // nextPhase is still set here because it is cleared only after the fade-out finishes, so
        // it supplies the fade-out time; the Repair, Setup and Demo handlers below work the same
        // way.
        fadeController.ExecuteFadeOut(nextPhase.transitionParams.outTime);
    }

    private void SideMissionComplete(Notification notification)
    {
        // The "as" cast together with Unity's object-to-bool check returns early when the
        // publisher is not a live SideMission.
        var mission = notification.Publisher as SideMission;
        if (!mission) return;

        ScoreController.IncrementPoints(mission.Reward);
    }

    private void RepairPhaseWillBeginEvent(Notification notification)
    {
        fadeController.ExecuteFadeOut(nextPhase.transitionParams.outTime);
    }

    private void SetupPhaseWillBeginEvent(Notification notification)
    {
        fadeController.ExecuteFadeOut(nextPhase.transitionParams.outTime);
    }

    private void DemoPhaseWillBeginEvent(Notification notification)
    {
        fadeController.ExecuteFadeOut(nextPhase.transitionParams.outTime);
    }

    /// <summary>
    /// Returns the first child phase whose Phase matches, or null when no child matches.
    /// </summary>
    private GamePhaseController getGamePhaseController(GamePhases phaseType)
    {
        foreach (GamePhaseController controller in gamePhases)
        {
            if (controller.Phase == phaseType)
            {
                return controller;
            }
        }

        return null;
    }

    /// <summary>
    /// Handles Survival contacts. Speed boosters raise the speed, Special energy scores double,
    /// energy that matches the shield mode is collected, and Generic or mismatched energy is an
    /// obstacle that drains the shield.
    /// </summary>
    private void ProcessSurvivalModeCollisions(EntityController controller)
    {
        bool isObstacle = true;
        EntityController.EnergyTypes type = controller.EnergyType;
        if (type == EntityController.EnergyTypes.SpeedBooster)
        {
            speedController.IncrementSpeed();
            controller.PlaySpeedBoosterEffect();
        }
        else if (type == EntityController.EnergyTypes.Special)
        {
            scoreController.PushMultiplier();
            // Example: a speed factor of 1.34 gives RoundToInt(13.4) = 13, doubled to 26 points.
            scoreController.UpdateScore(Mathf.RoundToInt(speedController.GetActualSpeedFactor() * 10.0f) * 2);
            experienceController.CollectedEnergy();
            controller.PlayCollectEffect();
        }
        else
        {
            if (type != EntityController.EnergyTypes.Generic)
            {
                bool isPositiveMode = shieldController.IsPositiveMode;
                // A colored energy counts as an obstacle when it does not match the shield mode: a
                // positive shield hits on TypeB, a negative shield on TypeA. Generic always
                // collides.
                isObstacle = isPositiveMode && type == EntityController.EnergyTypes.TypeB || !isPositiveMode && type == EntityController.EnergyTypes.TypeA;
            }

            if (isObstacle)
            {
                bool isGeneric = type == EntityController.EnergyTypes.Generic;

                // The shield is drained first; the multiplier and speed penalties apply only if
                // the shield is still active afterwards.
                shieldController.Consume(isGeneric);

                bool shieldIsActive = shieldController.StillActive;
                if (shieldIsActive)
                {
                    scoreController.PopMultiplier(isGeneric);
                    speedController.ProcessObstalceCollision(isGeneric);
                }

                controller.PlayCollisionEffect();
            }
            else
            {
                float speedFactor = speedController.GetActualSpeedFactor();
                scoreController.PushMultiplier();
                // Collected energy scores the speed factor times 10, rounded, after the multiplier
                // has been pushed.
                scoreController.UpdateScore(Mathf.RoundToInt(speedFactor * 10.0f));
                experienceController.CollectedEnergy();

                controller.PlayCollectEffect();
            }
        }
    }

    /// <summary>
    /// Handles Shooter contacts: a Protection pickup turns protection on for protectionDuration
    /// seconds, and any other entity drains the shield and breaks the bullet-hit streak.
    /// </summary>
    private void ProcessShooterModeCollisions(EntityController controller)
    {
        EntityController.EnergyTypes type = controller.EnergyType;
        if (type == EntityController.EnergyTypes.Protection)
        {
            protectionController.Activate();
            // A new pickup restarts the deactivation timer, so an earlier pickup's timer cannot
            // end a later pickup's protection early.
            CancelInvoke("DeactivateProtection");
            Invoke("DeactivateProtection", protectionDuration);

            controller.PlayCollectEffect();
        }
        else
        {
            shieldController.Consume(type == EntityController.EnergyTypes.Generic);

            controller.PlayCollisionEffect();

            // Resets the streak that EntityDidCollideWithBulletEvent counts toward the next
            // multiplier push.
            entitiesHits = 0;
        }
    }

    private void DeactivateProtection()
    {
        if (protectionController != null && protectionController.IsActive)
        {
            protectionController.Deactivate();
        }
    }
}
