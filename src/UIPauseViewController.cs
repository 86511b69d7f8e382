/*
 * Shows and hides the pause overlay by switching its Canvas and CanvasGroup alpha together.
 * GameplayController's paused and resumed notifications drive it, and it hides when the flying
 * phase is about to begin. Buttons forward to GameplayController to resume, or to AppManager to
 * return to the menu or restart. RequireComponent ensures both components exist for Awake to
 * cache.
 */
using UnityEngine;

[RequireComponent (typeof(CanvasGroup))]
[RequireComponent (typeof(Canvas))]
public class UIPauseViewController : MonoBehaviour {
    
    private Canvas canvas;
    private CanvasGroup canvasGroup;
    
    public void Awake()
    {
        SubscribeToNotifications();
        
        canvas = GetComponent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();
    }
    
    public void Show()
    {
        // Enabling the canvas and restoring alpha together keep drawing and visibility in step;
        // Hide reverses both.
        canvas.enabled = true;
        canvasGroup.alpha = 1f;
    }
    
    public void Hide()
    {
        canvas.enabled = false;
        canvasGroup.alpha = 0f;
    }
    
    public void ContinueButtonWasPressed()
    {
        GameplayController gpc = GameplayController.SharedInstance;
        // The overlay is not hidden here; it hides when the GameHasBeenResumed notification
        // reaches GameHasBeenResumedEvent.
        gpc.ResumeGame();
    }
    
    public void MenuButtonWasPressed()
    {
        AppManager.DefaultManager.StartMenu();
    }
    
    public void RestartButtonWasPressed()
    {
        AppManager.DefaultManager.RestartGame();
    }
    
    private void SubscribeToNotifications()
    {
        NotificationCenter defaultCenter = NotificationCenter.DefaultCenter;

        defaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillBeginNotification, this, "FlyingPhaseWillBeginEvent");
        defaultCenter.AddSubscriber(GameplayController.GameHasBeenPausedNotification, this, "GameHasBeenPausedEvent");
        defaultCenter.AddSubscriber(GameplayController.GameHasBeenResumedNotification, this, "GameHasBeenResumedEvent");
        
    }
    
    private void FlyingPhaseWillBeginEvent(Notification notification)
    {
        // Hiding ahead of the flying phase keeps the overlay from staying up as that phase starts.
        Hide();
    }

    private void GameHasBeenPausedEvent(Notification notification)
    {
        Show();
    }
    
    private void GameHasBeenResumedEvent(Notification notification)
    {
        Hide();       
    }
    
}
