/*
 * Pause button on the gameplay HUD. A press publishes PauseButtonWasPressed through
 * NotificationCenter, and pointer down and up scale the button to pressedScale and back. Awake
 * subscribes to four notifications. The freeze and unfreeze notifications disable and re-enable
 * the button, while the flying-phase and shield-mode ones call UpdateView, whose body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPauseController : MonoBehaviour {
    
    public Image pauseIcon;
    public Button pauseButton;
    public Vector3 pressedScale;
    public static readonly string PauseButtonWasPressedNotification = "PauseButtonWasPressed";
    
    public void Awake()
    {
        SubscribeToNotifications();
    }
    
    public void Start()
    {

        UpdateView();
    }
    
    private void SubscribeToNotifications()
    {
        NotificationCenter defaultCenter = NotificationCenter.DefaultCenter;
        
        // Each string names a handler method of this class below.
        defaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
        defaultCenter.AddSubscriber(ShieldController.ActualShieldModeDidChangeNotification, this, "ActualShieldModeDidChangeEvent");
        defaultCenter.AddSubscriber(GameplayController.GameHasBeenFreezedNotification, this, "GameHasBeenFreezedEvent");
        defaultCenter.AddSubscriber(GameplayController.GameHasBeenUnfreezedNotification, this, "GameHasBeenUnfreezedEvent");
        
    }
    
    private void FlyingPhaseDidBeganEvent(Notification notification)
    {
        UpdateView();
    }
    
    private void ActualShieldModeDidChangeEvent(Notification notification)
    {
        UpdateView();
    }
    
    private void UpdateView()
    {

    }
    
    public void PointerDownEvent()
    {
        transform.localScale = pressedScale;
    }
    
    public void PointerUpEvent()
    {
        // Pointer up always restores unit scale, not whatever scale the object had before.
        transform.localScale = Vector3.one;
    }
    
    public void PauseButtonWasPressed()
    {
        NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, PauseButtonWasPressedNotification));
    }
    
    void GameHasBeenFreezedEvent(Notification notification)
    {
        pauseButton.interactable = false;
    }
    
    void GameHasBeenUnfreezedEvent(Notification notification)
    {
        pauseButton.interactable = true;
    }

}
