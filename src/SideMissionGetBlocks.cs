/*
 * Side mission that counts collisions with entities of one energy type, optionally requiring them
 * to be consecutive or the count to be exact. StartBehaviour needs a Controller, picks a target
 * from the blocks spawned in the last flying phase and resets the count before the base start, so
 * the reward and briefing see the new target. ValueChanged handles EntityDidCollideWithPlayer
 * notifications. In normal mode, reaching the target completes the mission and stops it. In exact
 * mode, the result is decided at stop.
 */
using UnityEngine;

public class SideMissionGetBlocks : SideMission
{
	public static string SideMissionDidStart = "SideMissionDidStart";
	public static string SideMissionDidComplete = "SideMissionDidComplete";
	
	[SerializeField]
	EntityController.EnergyTypes type;
	
	[SerializeField]
	bool exactly;
	
	[SerializeField]
	bool consecutive;

	[SerializeField]
	Vector2 percentageRange = new Vector2(0.15f, 0.45f);
	
	[SerializeField]
	int forceTargetCount = -1;
	
	int count = 0;
	int targetCount = -1;
	
	public override void StartBehaviour ()
	{
		if (Controller == null)
			return;
	
		// Set for every type, true only for Special; StopBehaviour turns it back off for Special
		// missions.
		Controller.CanSpawnSpecialObstacles = type == EntityController.EnergyTypes.Special;
		
		//EvaluateTargetCount
		EvaluateTargetCount();
		
		count = 0;
		
		base.StartBehaviour();
	}
	
	public override void StopBehaviour ()
	{
		// Exact mode decides the result here; otherwise completed keeps what ValueChanged set.
		if (exactly)
		{
			if (count == targetCount)
			{
				completed = true;
			}
			else
			{
				completed = false;
			}
		}
		
		if (type == EntityController.EnergyTypes.Special)
		{
			Controller.CanSpawnSpecialObstacles = false;
		}
		
		base.StopBehaviour();
	}
	
	void ValueChanged(Notification notification)
	{
		var energy = notification.Publisher as EntityController;
		
		if (energy == null)
		{
			return;	
		}
		
		EntityController.EnergyTypes effectType = energy.EnergyType;
		
		// Speed boosters are ignored; any other type breaks a consecutive streak by resetting the
		// count to 0.
		if (!effectType.Equals(this.type))
		{
			if (effectType == EntityController.EnergyTypes.SpeedBooster)
			{
				return;
			}
			
			if (consecutive)
			{
				count = 0;
			}
			
			return;
		}
		
		count++;
		
		if (count >= targetCount)
		{
			// Non-exact mode completes as soon as the count reaches the target. Exact mode stops
			// at once on overshoot with completed false, so with target 3 the fourth hit fails;
			// exactly 3 waits for the stop.
			if ((exactly && count > targetCount) || (!exactly))
			{
				this.completed = !exactly;
				StopBehaviour();
			}
		}		
	}
	
	void EvaluateTargetCount()
	{
		if (forceTargetCount >= 0)
		{
			targetCount = forceTargetCount;
			return;
		}
		
		var gameplayController = GameplayController.SharedInstance;
		
		int blocksSpawned = gameplayController.FlyingBlocksSpawnedLastTime;
		
		// Example with 10 blocks spawned and a roll of 0.3: 0.3 × 0.5 × 10 = 1.5 rounds up to 2;
		// for Special or consecutive, 0.3 × 0.25 × 10 = 0.75 rounds up to 1 and is then raised to
		// the minimum of 2.
		float modifier = UnityEngine.Random.Range(percentageRange.x, percentageRange.y);
		
		if (type == EntityController.EnergyTypes.Special || consecutive == true)
		{
			modifier *= 0.25f;	
		}
		else
		{
			modifier *= 0.5f;
		}
		
		targetCount = Mathf.Clamp(Mathf.CeilToInt(modifier * blocksSpawned), 2, int.MaxValue);
	}
	
	protected override void EvaluateReward()
	{
		var scoreController = GameplayController.SharedInstance.ScoreController;
		
		// This uses targetCount, so EvaluateTargetCount must run first.
		reward = scoreController.pointsFactor * this.targetCount * scoreController.ActualMultiplier * 50;
		// Example: pointsFactor 10, target 6 and multiplier 2 give 6000. The 50000 cap comes
		// before the consecutive doubling, so a consecutive reward can reach 100000.
		reward = Mathf.Clamp(reward, 0, 50000);
		
		if (consecutive)
		{
			reward *= 2;
		}
		
		base.EvaluateReward();
	}
	
	protected override void FormatBriefingString()
	{
		base.FormatBriefingString();
		
		// Only a forceTargetCount of 0 gives a zero target here, since the computed target is at
		// least 2.
		if (targetCount == 0)
		{
			this.briefing = Localization.Get("ingame_sidemission_noblocks");
			return;	
		}
		
		this.briefing = Localization.Get("ingame_sidemission_getblock");
		
		string consecutiveString = consecutive ? Localization.Get("ingame_sidemission_consecutive") : string.Empty;
		// TypeA maps to the blue text, Special to yellow and any other type to red; the template
		// takes the count, colour and optional consecutive text in that order.
		string typeString = Localization.Get(type == EntityController.EnergyTypes.TypeA ? "ingame_sidemission_blue" : (type == EntityController.EnergyTypes.Special ? "ingame_sidemission_yellow" : "ingame_sidemission_red"));
		
		this.briefing = string.Format(briefing, targetCount.ToString(), typeString, consecutiveString);
	}
	
	protected override void BeginListeningToEvents()
	{
		NotificationCenter.DefaultCenter.AddSubscriber(EntityController.EntityDidCollideWithPlayerNotification, this, "ValueChanged");
	}
	
	protected override void EndListeningToEvents()
	{
		NotificationCenter.DefaultCenter.RemoveSubscriber(EntityController.EntityDidCollideWithPlayerNotification, this, "ValueChanged");
	}
}
