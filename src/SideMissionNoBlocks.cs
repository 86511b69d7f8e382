using UnityEngine;

/// <summary>
/// Fails on the first collision with anything but a speed booster; completes when stopped without
/// one.
/// </summary>
public class SideMissionNoBlocks : SideMission
{
	bool error = false;
	
	public override void StartBehaviour ()
	{
		error = false;
		
		base.StartBehaviour();
	}
	
	public void Error(Notification n)
	{
		EntityController energy = n.Publisher as EntityController;
		
		if (energy == null)
		{
			return;	
		}
		
		EntityController.EnergyTypes effectType = energy.EnergyType;
		
		if (effectType == EntityController.EnergyTypes.SpeedBooster)
		{
			return;
		}
		
		error = true;
		this.StopBehaviour();
	}
	
	public override void StopBehaviour ()
	{
		// Completion is decided at stop: it succeeds unless a block was hit first.
		completed = !error;
		
		base.StopBehaviour();
	}
	
	protected override void EvaluateReward()
	{
		// 10000 per flying phase played, capped at 50000; zero phases give no reward.
		this.reward = 10000 * GameplayController.SharedInstance.PlaythroughFlyingPhaseTimes;
		this.reward = Mathf.Clamp(reward, 0, 50000);
		
		base.EvaluateReward();
	}
	
	protected override void FormatBriefingString()
	{
		this.briefing = Localization.Get("ingame_sidemission_noblocks");
	}
	
	protected override void BeginListeningToEvents ()
	{
		NotificationCenter.DefaultCenter.AddSubscriber(EntityController.EntityDidCollideWithPlayerNotification, this, "Error");
	}
	
	protected override void EndListeningToEvents ()
	{
		NotificationCenter.DefaultCenter.RemoveSubscriber(EntityController.EntityDidCollideWithPlayerNotification, this, "Error");
	}
}
