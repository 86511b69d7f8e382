/*
 * Drives a minigame button. Show and Hide either switch the button at once or tween its vertical
 * scale between 0.01 and 1, and in the animated case the tween's finish callback flips visible and
 * turns input on or off. A press dims the button, accepts no further presses until the next Show
 * or Hide, and publishes a notification name that a subclass supplies.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(UITweenScale))]
public class MinigameButton : MonoBehaviour
{
    public static readonly string ButtonWillAppearNotification = "MinigameButtonWillAppear";
    public static readonly string ButtonDidAppearNotification = "MinigameButtonDidAppear";
    public static readonly string ButtonWillDisappearNotification = "MinigameButtonWillDisappear";
    public static readonly string ButtonDidDisappearNotification = "MinigameButtonDidDisappear";

    [SerializeField]
    private int id;

    /// <summary>
    /// Scale applied while the pointer is down on a button that has not been pressed.
    /// </summary>
    [SerializeField]
    private Vector3 pressedScale = new Vector3(1.1f, 1.1f, 1.1f);

    protected CanvasGroup groupComponent;
    protected UITweenScale tweenScale;
    /// <summary>
    /// Changes in the animated path only when the tween finishes, so
    /// ProcessDisplayAnimationCallback must run once for each animated Show or Hide to keep it in
    /// step.
    /// </summary>
    protected bool visible;
    /// <summary>
    /// Blocks repeated presses and pointer scaling; Show, Hide and Reset clear it.
    /// </summary>
    protected bool pressed;

    public int UniqueId
    {
        get { return id; }
    }

    public virtual void Awake()
    {
        groupComponent = GetComponent<CanvasGroup>();
        tweenScale = GetComponent<UITweenScale>();
        pressed = false;
        visible = false;
    }

    public virtual void Start()
    {
        
    }

    /// <summary>
    /// Hides the button at once without publishing anything, stops the tween, and restores full
    /// scale, leaving it ready for a later Show.
    /// </summary>
    public virtual void Reset()
    {
        pressed = false;
        visible = false;

        if (groupComponent != null)
        {
            groupComponent.alpha = 0.0f;
            groupComponent.interactable = false;
            groupComponent.blocksRaycasts = false;
        }

        if (tweenScale != null)
        {
            tweenScale.enabled = false;
        }

        transform.localScale = Vector3.one;
    }

    public void Show(bool animated, float duration)
    {
        // Set to full opacity before the tween starts, but input stays off until the finish
        // callback sets visible.
        groupComponent.alpha = 1.0f;
        
        if (animated && duration > 0.0f)
        {
            // The button grows from a flat line (y scale 0.01) to full size.
            tweenScale.from = new Vector3(1.0f, 0.01f, 1.0f);
            tweenScale.to = Vector3.one;
            tweenScale.duration = duration;
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();

            NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ButtonWillAppearNotification));
        }
        else
        {
            visible = true;

            groupComponent.interactable = true;
            groupComponent.blocksRaycasts = true;

            transform.localScale = Vector3.one;

            NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ButtonDidAppearNotification));
        }

        pressed = false;
    }

    public void Hide(bool animated, float duration)
    {
        // Animated hiding keeps full opacity during the collapse; the finish callback then sets
        // alpha to 0.
        if (animated && duration > 0.0f)
        {
            groupComponent.alpha = 1.0f;

            tweenScale.from = Vector3.one;
            tweenScale.to = new Vector3(1.0f, 0.01f, 1.0f);
            tweenScale.duration = duration;
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();

            NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ButtonWillDisappearNotification));
        }
        else
        {
            visible = false;

            groupComponent.alpha = 0.0f;
            groupComponent.interactable = false;
            groupComponent.blocksRaycasts = false;

            transform.localScale = new Vector3(1.0f, 0.01f, 1.0f);

            NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ButtonDidDisappearNotification));
        }

        pressed = false;
    }

    public virtual void ButtonWasPressed()
    {
        if (pressed == false)
        {
            pressed = true;

            // Dims the pressed button to 30% opacity; the next Show or Hide, or the animation
            // callback, restores the alpha.
            groupComponent.alpha = 0.3f;

            string notificationName = PressedNotificationString();
            // The base class returns null, so a press publishes nothing unless a subclass
            // overrides PressedNotificationString.
            if (String.IsNullOrEmpty(notificationName) == false)
            {
                NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, notificationName));
            }
        }
    }

    public void PointerDownEvent()
    {
        if (pressed == false)
        {
            transform.localScale = pressedScale;
        }
    }

    public void PointerUpEvent()
    {
        if (pressed == false)
        {
            transform.localScale = Vector3.one;
        }
    }

    public void TweenScaleAniamtionDidFinished()
    {
        ProcessDisplayAnimationCallback();
    }

    /// <summary>
    /// Publishes DidDisappear or DidAppear based on visible before the flip, then flips it and sets
    /// interactivity, raycasts and alpha to match.
    /// </summary>
    protected virtual void ProcessDisplayAnimationCallback()
    {
        string notificationName = visible ? ButtonDidDisappearNotification : ButtonDidAppearNotification;
        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, notificationName));

        visible = !visible;

        groupComponent.interactable = visible;
        groupComponent.blocksRaycasts = visible;
        groupComponent.alpha = visible ? 1.0f : 0.0f;
    }

    protected virtual string PressedNotificationString()
    {
        return null;
    }
}
