/*
 * Runs the demo phase: on activation it starts the music fade, ramps the camera animator's speed
 * up over boostrapDuration seconds and opens the gates. It publishes will-begin from Prepare,
 * did-begin from Activate and did-end from Deactivate, which also ends the camera loop and turns
 * the object off a tenth of a second later. Demo UI notifications toggle the info pins, and a skip
 * request closes the gates and asks GameplayController for the Setup phase.
 */
using UnityEngine;
using System.Collections;

public class GamePhaseDemoController : GamePhaseController
{
	public static readonly string DemoPhaseWillBeginNotification = "DemoPhaseWillBegin";
	public static readonly string DemoPhaseDidBeganNotification = "DemoPhaseDidBegan";
	public static readonly string DemoPhaseWillEndNotification = "DemoPhaseWillEnd";
	public static readonly string DemoPhaseDidEndedNotification = "DemoPhaseDidEnded";

	[SerializeField]
	private Animator	cameraAnimator = null, gatesAnimator = null;
	
	[SerializeField]
	private Light flareLight = null;
	
	[SerializeField]
	private MusicFader musicFader = null;
		
    [SerializeField]
    private UIInfoPinController[] uiPinsControllers;
    private UIInfoPinController lastUIPinController = null;
    
    private GameplayController gameplayController = null;
   
    [SerializeField]
    private float boostrapDuration = 1.0f;

    public override void Awake()
	{
		base.Awake();
		// Set after base.Awake, which resets phase to None.
		phase = GameplayController.GamePhases.Demo;	
		
		SubscribeToNotifications();
	}
	
	public override void Initialize()
	{
		base.Initialize();
		
		// Cached here, so SkipActionRequestedEvent relies on Initialize having run first.
		gameplayController = GameplayController.SharedInstance;
        lastUIPinController = null;                	
	}
	
	public override void Prepare()
	{
		base.Prepare();		
		
		if(flareLight != null) flareLight.enabled = false;
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, DemoPhaseWillBeginNotification));
	}
	
	public override void Activate()
	{
		base.Activate();

		if(musicFader != null)
		{
			musicFader.Play(1.0f);
		}

		if(cameraAnimator != null)
		{
            // Stopping by name first keeps repeated Activate calls from running two ramps that
            // both write cameraAnimator.speed.
            StopCoroutine("BoostrapDemoAnimation");
            StartCoroutine("BoostrapDemoAnimation");
		}

		if(gatesAnimator != null)
		{
			gatesAnimator.SetTrigger("OpenGates");
		}

		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, DemoPhaseDidBeganNotification));
	}
	
	public override void Deactivate()
	{
		base.Deactivate();
		if(cameraAnimator != null)
		{
			cameraAnimator.SetTrigger("EndLoop");
		}
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, DemoPhaseDidEndedNotification));
		// The object goes inactive 0.1 seconds later rather than at once; turning it off also
		// stops any coroutine still running on it, such as the ramp.
		Invoke("DisableSelf", 0.1f);
	}
    
    /// <summary>
    /// Speed rises linearly from 0 to 1: with boostrapDuration 2, after 1 second the speed is 0.5.
    /// The last step can push percentComplete past 1, but Lerp clamps it. At 0 or less the loop
    /// never runs and the speed is left unchanged.
    /// </summary>
    private IEnumerator BoostrapDemoAnimation()
    {
        cameraAnimator.SetTrigger("BeginLoop");
        
        float elapsed = 0.0f;        
        while(elapsed < boostrapDuration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / boostrapDuration;
            float speed = Mathf.Lerp(0.0f, 1.0f, percentComplete);
            
            cameraAnimator.speed = speed;
            
            yield return null;    
        }
    }
	
    private void DisableSelf()
    {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Lights off the previous pin, then lights each pin whose GameObject name matches; with
    /// duplicate names all matches are lit but only the last is remembered for the next call.
    /// </summary>
    private void ActivatePinWithName(string name)
    {
		if(lastUIPinController != null)
        {
            lastUIPinController.LightOff();
            lastUIPinController = null;
        }
            
        
        foreach(UIInfoPinController controller in uiPinsControllers)
        {
            if(controller != null && controller.name == name)
            {
                lastUIPinController = controller;
                lastUIPinController.LightOn();
            }
        }                
    }
    
	//
	// Messaging
	//
	
	private void SubscribeToNotifications()
	{
        NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;
        
        notificationCenter.AddSubscriber(UIDemoController.InfoStatusDidChangeNotification, this, "InfoStatusDidChangeEvent");
        notificationCenter.AddSubscriber(UIDemoController.SkipActionRequestedNotification, this, "SkipActionRequestedEvent");
    }
    
    private void InfoStatusDidChangeEvent(Notification notification)
    {        
        // The publisher is taken to be the UIDemoController; its ShouldDisplayInfo sets the
        // visibility of every pin at once.
        UIDemoController controller = (UIDemoController)notification.Publisher;
        if(controller != null)
        {
            bool visible = controller.ShouldDisplayInfo;
            foreach(UIInfoPinController target in uiPinsControllers)
            {
                target.SetVisible(visible);     
            }
        }
    }
    
    private void SkipActionRequestedEvent(Notification notification)
    {
		if(gatesAnimator != null)
		{
			gatesAnimator.SetTrigger("CloseGates");
		}

        // Uses the controller cached in Initialize.
        gameplayController.RequestGamePhaseChange(GameplayController.GamePhases.Setup);
    }
}
