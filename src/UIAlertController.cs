/*
 * Drives a modal alert whose icon, title, message and buttons are set by localization keys through
 * write-only properties, each of which reruns UpdateView to rebuild the whole view from the stored
 * fields. Awake hides the alert and blocks its input, and Present and Dismiss play the alpha tween
 * in opposite directions while recording whether it is showing. TweenAnimationDidFinished turns
 * that flag into a became-active or resigned-active notification, and only then turns raycasting
 * back on for a shown alert. Button presses are reported only as notifications, so callers
 * subscribe to learn which button was used.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GraphicRaycaster))]
[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(UITweenAlpha))]
public class UIAlertController : MonoBehaviour {
    public enum Style {
        InfoView,
        ErrorView,
        ProgressView
    }

    /// <summary>
    /// These are published with this controller as publisher, and subscribers register for them by
    /// these names.
    /// </summary>
    public static readonly string AlertDidBecomeActiveNotification = "AlertDidBecomeActive";
    public static readonly string AlertDidResignActiveNotification = "AlertDidResignActive";
    public static readonly string AlertButtonWasPressedNotification = "AlertButtonWasPressed";
    public static readonly string AlertButtonTwoWasPressedNotification = "AlertButtonTwoWasPressed";

    [SerializeField]
    private UILocalize titleLocalize;
    [SerializeField]
    private UILocalize messageLocalize;
    [SerializeField]
    private UILocalize buttonLocalize;
    [SerializeField]
    private UILocalize buttonOneLocalize;
    [SerializeField]
    private UILocalize buttonTwoLocalize;
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private Sprite iconError;
    [SerializeField]
    private Sprite iconOK;
    [SerializeField]
    private Sprite iconProgress;

    private Style alertStyle;

    private string titleKey;
    private string messageKey;
    private string buttonKey;

    private string buttonOneKey;
    private string buttonTwoKey;

    private UITweenAlpha tweenAlpha;
    private CanvasGroup canvasGroup;
    private GraphicRaycaster graphicRaycaster;

    private bool showing;

    public Style AlertStyle {
        set {
            alertStyle = value;
            UpdateView();
        }
    }

    public string TitleKey {
        set {
            titleKey = value;
            UpdateView();
        }
    }

    public string MessageKey {
        set {
            messageKey = value;
            UpdateView();
        }
    }

    /// <summary>
    /// Choosing a single button clears both two-button keys, so UpdateView falls back to the
    /// one-button layout.
    /// </summary>
    public string ButtonKey {
        set {
            buttonKey = value;
            buttonOneKey = string.Empty;
            buttonTwoKey = string.Empty;
            UpdateView();
        }
    }

    /// <summary>
    /// Setting either two-button key clears the single-button key. Only a non-empty ButtonOneKey
    /// switches the layout to two buttons; ButtonTwoKey alone does not.
    /// </summary>
    public string ButtonOneKey {
        set {
            buttonKey = string.Empty;
            buttonOneKey = value;
            UpdateView();
        }
    }

    public string ButtonTwoKey {
        set {
            buttonKey = string.Empty;
            buttonTwoKey = value;
            UpdateView();
        }
    }

    /// <summary>
    /// The alert starts hidden, with alpha 0, an idle tween and the raycaster off, so the invisible
    /// alert cannot catch clicks before Present.
    /// </summary>
    public void Awake() {
        tweenAlpha = GetComponent<UITweenAlpha>();
        if (tweenAlpha != null) {
            tweenAlpha.enabled = false;
        }

        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null) {
            canvasGroup.alpha = 0;
        }

        graphicRaycaster = GetComponent<GraphicRaycaster>();
        if (graphicRaycaster != null) {
            graphicRaycaster.enabled = false;
        }
    }

    public void Start() {
        // Start forces InfoView and rebuilds the view, which overrides any style assigned before
        // it runs.
        alertStyle = Style.InfoView;
        UpdateView();
    }

    /// <summary>
    /// Fades from 0 to 1. Input stays off until TweenAnimationDidFinished runs with showing set to
    /// true.
    /// </summary>
    public void Present() {
        if (tweenAlpha != null) {
            tweenAlpha.from = 0;
            tweenAlpha.to = 1;

            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }

        showing = true;
    }

    /// <summary>
    /// Stops the progress spinner and fades from 1 to 0. Input is cut at once rather than after the
    /// fade, so the buttons cannot be pressed while the alert fades out.
    /// </summary>
    public void Dismiss() {
        if (iconImage != null) {
            var tween = iconImage.GetComponent<UITweenRotation>();
            if (tween != null) {
                tween.enabled = false;
            }
        }

        if (tweenAlpha != null) {
            tweenAlpha.from = 1;
            tweenAlpha.to = 0;

            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
        }

        graphicRaycaster.enabled = false;

        showing = false;
    }

    public void ButtonWasPressed() {
        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, AlertButtonWasPressedNotification));
    }

    public void ButtonTwoWasPressed() {
        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, AlertButtonTwoWasPressedNotification));
    }

    /// <summary>
    /// Rebuilds every part from the stored fields, so the order of property assignments does not
    /// matter. An empty title or message key hides that label instead of localizing it.
    /// </summary>
    private void UpdateView() {
        // Icon
        if (iconImage != null) {
            var tweenRot = iconImage.GetComponent<UITweenRotation>();

            // Each pass resets the icon to the OK sprite with its rotation stopped and rewound.
            // Only ProgressView restarts the rotation, so switching to any other style stops the
            // spin.
            iconImage.sprite = iconOK;
            tweenRot.enabled = false;
            tweenRot.ResetToBeginning();

            if (alertStyle == Style.ErrorView) {
                iconImage.sprite = iconError;
            }

            if (alertStyle == Style.ProgressView) {
                iconImage.sprite = iconProgress;

                var tween = iconImage.GetComponent<UITweenRotation>();
                if (tween != null) {
                    tween.PlayForward();
                }
            }
        }

        // Title
        if (titleLocalize != null) {
            var hasTitle = !string.IsNullOrEmpty(titleKey);

            titleLocalize.gameObject.SetActive(hasTitle);

            if (hasTitle) {
                titleLocalize.key = titleKey;
                titleLocalize.SendMessage("OnLocalize");
            }
        }

        // Message
        if (messageLocalize != null) {
            var hasMessage = !string.IsNullOrEmpty(messageKey);

            messageLocalize.gameObject.SetActive(hasMessage);

            if (hasMessage) {
                messageLocalize.key = messageKey;
                messageLocalize.SendMessage("OnLocalize");
            }
        }

        // Button
        if (buttonLocalize != null) {
            // With no explicit key, the single button reads popup_cancel for ProgressView and
            // popup_ok otherwise. For example, a progress alert with an empty ButtonKey shows the
            // cancel label.
            var key = string.IsNullOrEmpty(buttonKey) ? (alertStyle == Style.ProgressView ? "popup_cancel" : "popup_ok") : buttonKey;

            buttonLocalize.key = key;
            buttonLocalize.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        }

        // Buttons
        {
            // Two-button mode depends only on buttonOneKey. Either the single button's parent is
            // hidden and both paired parents are shown, or the reverse.
            var twoButtons = !string.IsNullOrEmpty(buttonOneKey);

            buttonLocalize.transform.parent.gameObject.SetActive(!twoButtons);

            buttonOneLocalize.transform.parent.gameObject.SetActive(twoButtons);
            buttonTwoLocalize.transform.parent.gameObject.SetActive(twoButtons);

            // In one-button mode the paired labels are not localized, because they are hidden.
            if (!twoButtons) {
                return;
            }

            if (buttonOneLocalize != null) {
                buttonOneLocalize.key = buttonOneKey;
                buttonOneLocalize.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
            }

            if (buttonTwoLocalize != null) {
                buttonTwoLocalize.key = buttonTwoKey;
                buttonTwoLocalize.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// The notification is chosen from showing, so after Present it reports became active and after
    /// Dismiss it reports resigned active. Raycasting follows the same flag.
    /// </summary>
    public void TweenAnimationDidFinished() {
        var notificationName = showing ? AlertDidBecomeActiveNotification : AlertDidResignActiveNotification;

        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, notificationName));

        graphicRaycaster.enabled = showing;
    }
}
