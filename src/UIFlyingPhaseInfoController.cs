/*
 * Shows brief on-screen info during the flying phase: a localized tip chosen by how many flying
 * phases have been played, a side-mission briefing, or a side-mission completed panel. Each is
 * shown by the DisplayInfo coroutine, which fades in after turnOnDelay, waits actualStillTime and
 * fades out. The briefing and completed panels share one tween, and which one is visible is chosen
 * by setting one group's alpha to 1 and the other's to 0. Pause hides both panels and resume
 * restores their saved alphas, while freeze and unfreeze toggle a continue message.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

[RequireComponent(typeof(UITweenAlpha))]
public class UIFlyingPhaseInfoController : MonoBehaviour {
    public string[] survivalInfoKeys;
    public string[] shooterInfoKeys;

    public float turnOnDelay = 0.4f;
    public float stillTime = 4f;
    public float sideStillTime = 2f;

    [SerializeField]
    private UITweenAlpha tweenAlpha;

    [SerializeField]
    private UILocalize uiLocalize;

    [SerializeField]
    private CanvasGroup briefingRoot;
    [SerializeField]
    private CanvasGroup sideCompletedRoot;

    [SerializeField]
    private UnityEngine.UI.Text continueMessageText;

    /// <summary>
    /// Each display request sets this just before DisplayInfo starts: stillTime for tips and
    /// briefings, sideStillTime for completions.
    /// </summary>
    private float actualStillTime = 4f;

    private float briefingAlphaOnPause;
    private float sideCompletedAlphaOnPause;

    public void Awake() {
        // tween animation
        if (tweenAlpha != null) {
            tweenAlpha.enabled = false;
        }

        // localization
        if (uiLocalize != null) {
            // The key stays empty until a flying phase picks a tip key.
            uiLocalize.key = string.Empty;
        }

        // continue message
        if (continueMessageText != null) {
            continueMessageText.enabled = false;
        }

        // initializing composite views alphas
        briefingRoot.alpha = 1f;
        sideCompletedRoot.alpha = 0f;

        SubscribeToNotifications();
    }

    private void SubscribeToNotifications() {
        var defaultCenter = NotificationCenter.DefaultCenter;

        defaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");

        defaultCenter.AddSubscriber(SideMission.SideMissionStartedEvent, this, "SideMissionDidBegan");
        defaultCenter.AddSubscriber(SideMission.SideMissionCompletedEvent, this, "SideMissionDidComplete");

        defaultCenter.AddSubscriber(GameplayController.GameHasBeenPausedNotification, this, "GameHasBeenPausedEvent");
        defaultCenter.AddSubscriber(GameplayController.GameHasBeenResumedNotification, this, "GameHasBeenResumedEvent");
        defaultCenter.AddSubscriber(GameplayController.GameHasBeenFreezedNotification, this, "GameHasBeenFreezedEvent");
        defaultCenter.AddSubscriber(GameplayController.GameHasBeenUnfreezedNotification, this, "GameHasBeenUnfreezedEvent");
    }

    private void FlyingPhaseDidBeganEvent(Notification notification) {
        var gameMode = AppManager.DefaultManager.CurrentGameMode;

        var gameplayController = GameplayController.SharedInstance;
        var playthroughTimes = gameplayController.PlaythroughFlyingPhaseTimes;

        var infoKeys = survivalInfoKeys;
        if (gameMode == AppManager.GameModes.Shooter) {
            infoKeys = shooterInfoKeys;
        }

        // The playthrough count indexes the tip list. With three survival keys, the first three
        // flying phases show keys 0, 1 and 2, and later phases show nothing.
        if (playthroughTimes >= 0 && playthroughTimes < infoKeys.Length) {
            briefingRoot.alpha = 1f;
            sideCompletedRoot.alpha = 0f;

            // Re-enabled here because a side-mission briefing disables it in order to write its
            // text directly.
            uiLocalize.enabled = true;

            uiLocalize.key = infoKeys[playthroughTimes];
            uiLocalize.SendMessage("OnLocalize");

            actualStillTime = stillTime;

            StartCoroutine("DisplayInfo");
        }
    }

    private void SideMissionDidBegan(Notification notification) {
        var sideMission = notification.Publisher as SideMission;
        if (sideMission == null) {
            return;
        }

        briefingRoot.alpha = 1f;
        sideCompletedRoot.alpha = 0f;

        // Disabling UILocalize keeps it from replacing the composed text, which joins the
        // localized side-mission label and the briefing with a newline.
        uiLocalize.enabled = false;
        uiLocalize.GetComponent<Text>().text = Localization.Get("ingame_sidemission") + "\n" + sideMission.Briefing;

        actualStillTime = stillTime;

        StartCoroutine("DisplayInfo");
    }

    private void SideMissionDidComplete(Notification notification) {
        var sideMission = notification.Publisher as SideMission;
        if (sideMission == null) {
            return;
        }

        briefingRoot.alpha = 0f;
        sideCompletedRoot.alpha = 1f;

        // Only the completed panel is visible, and it stays for sideStillTime, 2 seconds by
        // default.
        actualStillTime = sideStillTime;

        // Earlier DisplayInfo runs are stopped, so their LightOff cannot end this display early.
        StopCoroutine("DisplayInfo");
        StartCoroutine("DisplayInfo");
    }

    private void GameHasBeenPausedEvent(Notification notification) {
        // Both alphas are saved before hiding, so resume restores whichever panel was showing.
        briefingAlphaOnPause = briefingRoot.alpha;
        briefingRoot.alpha = 0f;

        sideCompletedAlphaOnPause = sideCompletedRoot.alpha;
        sideCompletedRoot.alpha = 0f;
    }

    private void GameHasBeenResumedEvent(Notification notification) {
        briefingRoot.alpha = briefingAlphaOnPause;
        sideCompletedRoot.alpha = sideCompletedAlphaOnPause;
    }

    private void GameHasBeenFreezedEvent(Notification notification) {
        if (continueMessageText != null) {
            continueMessageText.enabled = true;
        }
    }

    private void GameHasBeenUnfreezedEvent(Notification notification) {
        if (continueMessageText != null) {
            continueMessageText.enabled = false;
        }
    }

    private void LightOn() {
        if (tweenAlpha != null) {
            tweenAlpha.enabled = true;

            tweenAlpha.from = 0;
            tweenAlpha.to = 1;

            // The fade-in waits turnOnDelay, 0.4 seconds by default. LightOff sets the delay back
            // to 0 so the fade-out starts at once.
            tweenAlpha.delay = turnOnDelay;

            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }
    }

    private void LightOff() {
        if (tweenAlpha != null) {
            tweenAlpha.enabled = true;

            tweenAlpha.from = 1;
            tweenAlpha.to = 0;

            tweenAlpha.delay = 0f;

            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }
    }

    private IEnumerator DisplayInfo() {
        LightOn();

        // WaitForSeconds runs on scaled time, so a change to the time scale stretches or shortens
        // the wait.
        yield return new WaitForSeconds(actualStillTime);

        LightOff();
    }
}
