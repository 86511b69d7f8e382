/*
 * Fades a view through a UITweenAlpha and announces which fade finished. performingFadeIn records
 * the last requested direction, so FadeAnimationDidFinished can pick the matching notification.
 */
using UnityEngine;

public class UIFadeController : MonoBehaviour {
    public static readonly string FadeInAnimationDidFinishedNotification = "FadeInAnimationDidFinished";
    public static readonly string FadeOutAnimationDidFinishedNotification = "FadeOutAnimationDidFinished";

    [SerializeField]
    private UITweenAlpha tweenAlpha;

    private bool performingFadeIn;

    public void Awake() {
        tweenAlpha.enabled = false;
        performingFadeIn = false;
    }

    public void ExecuteFadeIn(float duration) {
        performingFadeIn = true;

        // A zero duration skips the tween and publishes the fade-in notification at once, without
        // changing alpha. ExecuteFadeOut has no such shortcut.
        if (duration == 0f) {
            FadeAnimationDidFinished();
        } else {
            tweenAlpha.from = 0;
            tweenAlpha.to = 1;

            tweenAlpha.duration = duration;
            tweenAlpha.enabled = true;

            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }
    }

    public void ExecuteFadeOut(float duration) {
        performingFadeIn = false;

        tweenAlpha.from = 1;
        tweenAlpha.to = 0;

        tweenAlpha.duration = duration;
        tweenAlpha.enabled = true;

        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }

    /// <summary>
    /// If a fade-out is requested before a fade-in completes, the flag already reads false, so any
    /// later call reports fade-out.
    /// </summary>
    public void FadeAnimationDidFinished() {
        var noti = performingFadeIn ? FadeInAnimationDidFinishedNotification : FadeOutAnimationDidFinishedNotification;

        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, noti));
    }
}
