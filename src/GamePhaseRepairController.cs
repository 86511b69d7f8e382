/*
 * Runs the repair phase as a game phase whose object is hidden after Initialize and shown in
 * Prepare, which announces RepairPhaseWillBegin. Activate starts music, begins the minigames in
 * Repair mode, plays the particle systems and listens for the minigame timer expiring, which ends
 * minigame gameplay. Deactivate stops music and particles, drops that subscription and announces
 * RepairPhaseDidEnded. Entering the black hole fades the music out over 3 s.
 */
using UnityEngine;

public class GamePhaseRepairController : GamePhaseController 
{
	#region notifications
	public static readonly string RepairPhaseWillBeginNotification = "RepairPhaseWillBegin";
	public static readonly string RepairPhaseDidBeganNotification = "RepairPhaseDidBegan";
	public static readonly string RepairPhaseWillEndNotification = "RepairPhaseWillEnd";
	public static readonly string RepairPhaseDidEndedNotification = "RepairPhaseDidEnded";
	#endregion

	#region public fields
	public MinigamesCoordinator 	minigamesCoordinator;
	public ParticleSystem[]         particleSystems;
	#endregion
	
	#region members
	private GameplayController gameplayController =  null;
	private MusicFader 	   musicFader = null;
	#endregion

	#region mono overrides
	public override void Awake()
	{
		base.Awake();
		phase = GameplayController.GamePhases.Repair;
		SubscribeToNotifications();
		
	}
	#endregion
	
	#region phase stuff
	public override void Initialize()
	{
		base.Initialize();
		gameplayController =  GameplayController.SharedInstance;
		musicFader = GetComponent<MusicFader>();
		
		// The object stays inactive from Initialize until Prepare shows it.
		gameObject.SetActive(false);
	}

	public override void Prepare()
	{
		base.Prepare();
		
		gameObject.SetActive(true);
	
		Notification notification = new Notification(this, RepairPhaseWillBeginNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
	}
	
	public override void Activate()
	{
		base.Activate();

		// Subscribed per activation and removed in Deactivate, so a timer expiry outside the
		// active phase does not end minigame gameplay.
		NotificationCenter.DefaultCenter.AddSubscriber(MinigamesCoordinator.GameplayTimeExpiredNotification, this, "MinigameGameplayTimeExpiredEvent");	
		if (musicFader != null)
			musicFader.Play(1.0f);

		if (minigamesCoordinator != null)
			minigamesCoordinator.BeginGameplay(MinigamesCoordinator.MinigameMode.Repair);

		if (particleSystems != null)
		{
			foreach(ParticleSystem ps in particleSystems)
			{
				if (ps != null)
					ps.Play();
			}
		}
	}
		
	public override void Deactivate()
	{
		base.Deactivate();

		if (musicFader != null)
			musicFader.Stop (0.2f);

		if (particleSystems != null)
		{
			foreach(ParticleSystem ps in particleSystems)
			{
				if (ps != null)
				{
					ps.Stop();
					// Clear removes particles already emitted, so none linger after the phase.
					ps.Clear();
				}
			}
		}

		NotificationCenter.DefaultCenter.RemoveSubscriber(MinigamesCoordinator.GameplayTimeExpiredNotification, this, "MinigameGameplayTimeExpiredEvent");	
		
		Notification notification = new Notification(this, RepairPhaseDidEndedNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
	}
	#endregion
	
	void MinigameGameplayTimeExpiredEvent(Notification notification)
	{
		if (minigamesCoordinator != null)
			minigamesCoordinator.EndGameplay();
	}

	#region subscriptions
	void SubscribeToNotifications()
	{
		NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;
		// Made once in Awake, unlike the timer subscription, which comes and goes with activation.
		notificationCenter.AddSubscriber (FollowTrackController.RepairPhaseenteringBlackHoleNotification, this, "RepairPhaseenteringBlackHoleEvent");
	}
	
	void RepairPhaseenteringBlackHoleEvent(Notification notification)
	{
		if (musicFader != null)
			musicFader.Stop(3.0f);
	}
	#endregion
}
