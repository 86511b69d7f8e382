/*
 * Side mission that completes once the score multiplier reaches a target above its value at start.
 * Each multiplier-change notification compares the current multiplier with the target, and the
 * mission stops itself as completed when the target is met.
 */
using UnityEngine;

public class SideMissionMultiplier : SideMission
{
	int multiplierNeeded;
	
	[SerializeField]
	int forceMultiplierNeeded = -1;
	
	public override void StartBehaviour ()
	{
		multiplierNeeded = 0;
		EvaluateMultiplierNeeded();
		
		base.StartBehaviour();
	}
	
	void EvaluateMultiplierNeeded()
	{
		var gameplay = GameplayController.SharedInstance;
		
		if (forceMultiplierNeeded >= 0)
		{
			// A forced offset is added to the current multiplier without the 1..99 clamp used
			// below.
			multiplierNeeded = gameplay.ScoreController.ActualMultiplier + forceMultiplierNeeded;
			return;
		}
		
		// At most 5 is added: multiplier 3 after 7 flying phases gives 8.
		multiplierNeeded = gameplay.ScoreController.ActualMultiplier + Mathf.Clamp(gameplay.PlaythroughFlyingPhaseTimes, 0, 5);
		multiplierNeeded = Mathf.Clamp(multiplierNeeded, 1, 99);
	}
	
	protected override void EvaluateReward()
	{
		this.reward = 5000 + Mathf.Clamp(GameplayController.SharedInstance.PlaythroughFlyingPhaseTimes, 0, 5) * 1000;
		// Rounds up to the next thousand, and a whole thousand still gains 1000: after 2 phases
		// 7000 becomes 8000.
		this.reward += 1000 - this.reward % 1000;
		
		base.EvaluateReward();
	}
	
	void ValueChanged()
	{
		if (multiplierNeeded <= GameplayController.SharedInstance.ScoreController.ActualMultiplier)
		{
			completed = true;
			StopBehaviour();
		}
	}
	
	protected override void FormatBriefingString ()
	{
		briefing = Localization.Get("ingame_sidemission_multiplier");
		briefing = string.Format(briefing, multiplierNeeded);
		base.FormatBriefingString ();
	}
	
	protected override void BeginListeningToEvents ()
	{
		base.BeginListeningToEvents ();
		NotificationCenter.DefaultCenter.AddSubscriber(ScoreController.ActualMultiplierValueDidChangeNotification, this, "ValueChanged");
	}
	
	protected override void EndListeningToEvents ()
	{
		base.EndListeningToEvents();
		NotificationCenter.DefaultCenter.RemoveSubscriber(ScoreController.ActualMultiplierValueDidChangeNotification, this, "ValueChanged");
	}
}
