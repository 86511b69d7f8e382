/*
 * Controls the minigame overlay and fades the panel in and out with a UITweenAlpha. It writes
 * multiplier, energy and a four-digit seconds and centiseconds timer into labels, and toggles an
 * input blocker. It fades in success, failure or end-phase feedback. Awake caches the tweens of
 * the feedback image and end text, and Start zeroes the labels and hides feedback through Reset.
 * TweenAnimationDidFinished publishes LightOnAnimationDidFinished through NotificationCenter.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIMinigamesCoordinator : MonoBehaviour
{
    [SerializeField] private UITweenAlpha tweenAlpha;
    [SerializeField] private Text timeLabel00;
    [SerializeField] private Text timeLabel01;
    [SerializeField] private Text timeLabel02;
    [SerializeField] private Text timeLabel03;
    [SerializeField] private Text instructionsLabel;
    [SerializeField] private Text multiplierLabel;
    [SerializeField] private Text energyLabel;
    [SerializeField] private GameObject userInteractionBlocker;
    [SerializeField] private Image minigameOK;
    [SerializeField] private Image minigameFailed;
    
    private UITweenAlpha tweenAlphaOK;
    private UITweenAlpha tweenAlphaFailed;
    
    public static readonly string LightOnAnimationDidFinishedNotification = "LightOnAnimationDidFinished";
    
    public void Awake()
    {
        // Overrides any tween assigned in the inspector with the one on this GameObject.
        tweenAlpha = GetComponent<UITweenAlpha>();
        
        if (minigameOK != null)
        {
            tweenAlphaOK = minigameOK.GetComponent<UITweenAlpha>();
        }
        if (minigameFailed != null)
        {
            tweenAlphaFailed = minigameFailed.GetComponent<UITweenAlpha>();
        }
        if (endPhaseText != null)
        {
            tweenEndPhaseText = endPhaseText.GetComponent<UITweenAlpha>();
        }
        
    }
    
    public void Start()
    {
        SetMultiplierValue(0);
        SetEnergyValue(0);
        SetTimeValue(0f);
        Reset();
    }
    
#region Reactions
    
    public void LightOn()
    {
        // Clearing the end-phase text first keeps a previous round's result from showing during
        // the fade-in.
        if (endPhaseText != null)
        {
            endPhaseText.enabled = false;
            endPhaseText.text = string.Empty;
        }
        tweenAlpha.enabled = true;
        tweenAlpha.from = 0f;
        tweenAlpha.to = 1f;
        // ResetToBeginning before PlayForward restarts from the new from value even if an earlier
        // fade is mid-way.
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }
    
    public void LightOff()
    {
        tweenAlpha.enabled = true;
        tweenAlpha.from = 1f;
        tweenAlpha.to = 0f;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }
    
    public void Reset()
    {
        if (minigameOK != null)
        {
            // Alpha is zeroed as well as disabling, so a later fade-in starts from invisible.
            minigameOK.color = new Color(1f, 1f, 1f, 0f);
            minigameOK.enabled = false;
        }
        
        if (minigameFailed != null)
        {
            minigameFailed.color = new Color(1f, 1f, 1f, 0f);
            minigameFailed.enabled = false;
        }
        if (endPhaseText != null)
        {
            endPhaseText.enabled = false;
            endPhaseText.text = string.Empty;
        }
    }
    
    public void SetUserInteractionEnabled(bool enabled)
    {
        if (userInteractionBlocker != null)
        {
            // The blocker is active exactly when interaction is disabled.
            userInteractionBlocker.SetActive(!enabled);
        }
    }
    
    public void SetMultiplierValue(int newValue)
    {
        if (multiplierLabel != null)
        {
            // D4 pads to four digits: 12 becomes "0012x".
            multiplierLabel.text = string.Format("{0:D4}x", newValue);
        }
    }
    
    public void SetEnergyValue(int newValue)
    {
        if (energyLabel != null)
        {
            energyLabel.text = string.Format("{0}%", newValue);
        }
    }
    
    public void SetTimeValue(float newValue)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(newValue);
        // Only the Seconds and Milliseconds parts are used, so whole minutes are dropped: 75.34 s
        // is 1 min 15 s 340 ms and shows 1, 5, 3, 4.
        int displaySeconds = Mathf.RoundToInt(timeSpan.Seconds);
        int displayCentiseconds = Mathf.RoundToInt(timeSpan.Milliseconds / 10f);
        
        // Rounding can reach 100, e.g. 996 ms gives 99.6, rounded to 100; this wraps it to 0
        // without carrying into the seconds.
        if (displayCentiseconds >= 100)
        {
            displayCentiseconds -= 100;
        }
        
        int ones = displayCentiseconds % 10;
        int tens = displayCentiseconds / 10;
        int onesPS = displaySeconds % 10;
        int tensPS = displaySeconds / 10;
        // timeLabel00 gets the centiseconds ones digit and timeLabel03 the seconds tens digit.
        timeLabel00.text = string.Format("{0}", ones);
        timeLabel01.text = string.Format("{0}", tens);
        timeLabel02.text = string.Format("{0}", onesPS);
        timeLabel03.text = string.Format("{0}", tensPS);
    }
    
    public void SetInstructionsText(string newText)
    {
        if (instructionsLabel != null)
        {
            instructionsLabel.text = newText;
        }
    }
    
    public void ShowCompletionFeedback(float duration, bool success)
    {
        // Both images are required; if either is missing no feedback shows. Disabling both first
        // leaves only the new outcome visible.
        if (minigameOK != null && minigameFailed != null)
        {
            minigameOK.enabled = false;
            minigameFailed.enabled = false;
            
            if (success)
            {
                minigameOK.enabled = true;
                tweenAlphaOK.from = 0f;
                tweenAlphaOK.to = 1f;
                // The caller's duration is handed to the tween, so each call can fade at its own
                // speed.
                tweenAlphaOK.duration = duration;
                tweenAlphaOK.ResetToBeginning();
                tweenAlphaOK.PlayForward();
            }
            else
            {
                minigameFailed.enabled = true;
                tweenAlphaFailed.from = 0f;
                tweenAlphaFailed.to = 1f;
                tweenAlphaFailed.duration = duration;
                tweenAlphaFailed.ResetToBeginning();
                tweenAlphaFailed.PlayForward();
            }
        }
    }
    
    public void TweenAnimationDidFinished()
    {
        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, LightOnAnimationDidFinishedNotification));
    }
    [SerializeField] Text endPhaseText;
    UITweenAlpha tweenEndPhaseText;
    
    public void ShowEndPhaseText(bool positive, float restoredPercent)
    {
        if (endPhaseText != null)
        {
            string key = positive ? "repair_success_text" : "repair_neutral_text";
            // The localized string is used as a format, with restoredPercent filling its
            // placeholder.
            string text = string.Format(Localization.Get(key), restoredPercent);
            endPhaseText.text = text;
            endPhaseText.enabled = true;
            tweenEndPhaseText.from = 0f;
            tweenEndPhaseText.to = 1f;
            tweenEndPhaseText.ResetToBeginning();
            tweenEndPhaseText.PlayForward();
        }
    }
    
#endregion Reactions
}
