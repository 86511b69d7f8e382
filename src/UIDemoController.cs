/*
 * Controls the demo overlay, which starts hidden and fades in with a sound activationDelay seconds
 * after the demo phase begins. It also offers an info toggle and a skip button, both reported
 * through notifications. ShouldDisplayInfo lets listeners read the toggle after
 * InfoStatusDidChange arrives. When the toggle is off, the info button is dimmed to half alpha and
 * all pins are hidden.
 */
using UnityEngine;

public class UIDemoController : MonoBehaviour {
    public static readonly string InfoStatusDidChangeNotification = "DemoInfoStatusDidChange";
    public static readonly string SkipActionRequestedNotification = "DemoSkipActionRequested";

    [SerializeField]
    private float activationDelay = 3f;

    [SerializeField]
    private UITweenAlpha tweenAlpha;
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private CanvasGroup infoButtonCanvasGroup;
    [SerializeField]
    private CanvasGroup allPinsCanvasGroup;

    [SerializeField]
    private AudioClip lightOnSound;
    private AudioSource lightOnSource;

    /// <summary>
    /// Starts true, so info shows by default and the first press turns it off.
    /// </summary>
    private bool infoPressed = true;

    private bool skipPressed;

    public bool ShouldDisplayInfo {
        get {
            return infoPressed;
        }
    }

    private void Awake() {

        if (tweenAlpha != null) {
            tweenAlpha.enabled = false;
        }

        if (canvasGroup != null) {
            canvasGroup.alpha = 0;
        }

        UpdateView();

        SubscribeToNotifications();
    }

    public void Start() {
        // The audio source is only added at Start, so a LightOn before Start plays the fade
        // without sound.
        lightOnSource = gameObject.AddComponent<AudioSource>();

        lightOnSource.playOnAwake = false;
        lightOnSource.clip = lightOnSound;
    }

    public void InfoButtonWasPressed() {
        infoPressed = !infoPressed;

        UpdateView();

		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, InfoStatusDidChangeNotification));
    }

    /// <summary>
    /// The skip request is published once; later presses are ignored, since nothing in this class
    /// resets skipPressed.
    /// </summary>
    public void SkipButtonWasPressed() {
        if (!skipPressed) {
            skipPressed = true;

            NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, SkipActionRequestedNotification));
        }
    }

    public void LightOn() {
        // visual
        if (tweenAlpha != null) {
            tweenAlpha.enabled = true;

            tweenAlpha.from = 0;
            tweenAlpha.to = 1;

            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }

        // audio
        if (lightOnSource != null) {
            lightOnSource.Play();
        }
    }

    public void LightOff() {
        if (tweenAlpha != null) {
            tweenAlpha.enabled = true;

            tweenAlpha.from = 1;
            tweenAlpha.to = 0;

            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }
    }

    private void SubscribeToNotifications() {
        var defaultCenter = NotificationCenter.DefaultCenter;

        defaultCenter.AddSubscriber(GamePhaseDemoController.DemoPhaseDidBeganNotification, this, "DemoPhaseDidBeganEvent");
    }

    private void DemoPhaseDidBeganEvent(Notification notification) {
        // Invoke calls LightOn by name after activationDelay seconds, 3 by default. Each
        // demo-phase start schedules another call.
        Invoke("LightOn", activationDelay);
    }

    private void UpdateView() {
        if (infoButtonCanvasGroup != null) {
            infoButtonCanvasGroup.alpha = infoPressed ? 1 : 0.5f;
        }

        if (allPinsCanvasGroup != null) {
            allPinsCanvasGroup.alpha = infoPressed ? 1 : 0;
        }
    }
}
