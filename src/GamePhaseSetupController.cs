/*
 * Runs the setup phase of a session: Awake tags it as the Setup phase, and GameplayController
 * calls Initialize, then Prepare once the fade-in has finished, then Activate once the fade-out
 * has finished, and finally Deactivate. Prepare turns the flare lights off and publishes
 * SetupPhaseWillBegin, which GameplayController answers by starting the fade-out. Activate starts
 * the music, opens the gates and runs a coroutine that starts the Setup minigames after
 * beginGameplayDelay and turns the flares back on six seconds later. While the phase is active, an
 * expired minigame timer ends the minigame gameplay.
 */
using System.Collections;
using UnityEngine;

public class GamePhaseSetupController : GamePhaseController
{
    public static readonly string SetupPhaseWillBeginNotification = "SetupPhaseWillBegin";
    public static readonly string SetupPhaseDidBeganNotification = "SetupPhaseDidBegan";

    /// <summary>
    /// Optional; when it is null, neither starting the minigames nor ending them on timeout
    /// happens.
    /// </summary>
    public MinigamesCoordinator minigamesCoordinator;

    [SerializeField]
    private Light flareLight = null;
    [SerializeField]
    private LensFlare lensFlareLight = null;
    [SerializeField]
    private MusicFader musicFader = null;
    [SerializeField]
    private Animator gatesAnimator = null;

    /// <summary>
    /// Read from GameplayController.SharedInstance in Initialize, which GameplayController.Start
    /// calls after its own Awake has set that instance.
    /// </summary>
    private GameplayController gameplayController;

    /// <summary>
    /// Seconds between Activate and the start of the Setup minigames; the flares come on 6 seconds
    /// after that, so about 10 seconds after Activate with the default value.
    /// </summary>
    public float beginGameplayDelay = 4.0f;

    public override void Awake()
    {
        base.Awake();

        // GameplayController.getGamePhaseController finds this object by this value when the Setup
        // phase is requested.
        phase = GameplayController.GamePhases.Setup;
    }

    public override void Initialize()
    {
        base.Initialize();

        gameplayController = GameplayController.SharedInstance;
    }

    public override void Prepare()
    {
        base.Prepare();

        if (flareLight != null)
        {
            flareLight.enabled = false;
        }

        if (lensFlareLight != null)
        {
            lensFlareLight.enabled = false;
        }

        // GameplayController handles this notification by fading out, and the end of that fade-out
        // leads to Activate.
        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, SetupPhaseWillBeginNotification));
    }

    public override void Activate()
    {
        base.Activate();

        // Subscribed only while active; Deactivate removes the same subscriber.
        NotificationCenter.DefaultCenter.AddSubscriber(MinigamesCoordinator.GameplayTimeExpiredNotification, this, "MinigameGameplayTimeExpiredEvent");

        // Music that is already playing is left alone, so re-entering the phase does not restart
        // it.
        if (musicFader != null && musicFader.IsPlaying() == false)
        {
            musicFader.Play(1.0f);
        }

        if (gatesAnimator != null)
            gatesAnimator.SetTrigger("OpenGates");

        // The coroutine runs on this object, so it stops if DisableSelf deactivates the GameObject
        // first, and any step it has not reached is dropped.
        StartCoroutine(BeginGameplay());
    }

    public override void Deactivate()
    {
        base.Deactivate();

        NotificationCenter.DefaultCenter.RemoveSubscriber(MinigamesCoordinator.GameplayTimeExpiredNotification, this, "MinigameGameplayTimeExpiredEvent");

        if (musicFader != null)
        {
            musicFader.Stop(0.1f);
        }

        // The 0.1 s delay matches the music fade-out time passed to Stop just above.
        Invoke("DisableSelf", 0.1f);
    }

    private void MinigameGameplayTimeExpiredEvent(Notification notification)
    {
        if (minigamesCoordinator != null)
        {
            minigamesCoordinator.EndGameplay();
        }
    }

    /// <summary>
    /// Waits beginGameplayDelay seconds, starts minigames in Setup mode, waits 6 more seconds, then
    /// re-enables the flares that Prepare disabled.
    /// </summary>
    private IEnumerator BeginGameplay()
    {
        yield return new WaitForSeconds(beginGameplayDelay);

        if (minigamesCoordinator != null)
        {
            minigamesCoordinator.BeginGameplay(MinigamesCoordinator.MinigameMode.Setup);
        }

        yield return new WaitForSeconds(6.0f);

        if (flareLight != null)
        {
            flareLight.enabled = true;
        }

        if (lensFlareLight != null)
        {
            lensFlareLight.enabled = true;
        }
    }

    private void DisableSelf()
    {
        gameObject.SetActive(false);
    }
}
