/*
 * Side mission that asks for a set amount of points on top of the score at start.
 * EvaluatePointsNeeded runs before the base start so the reward and briefing use the new target.
 * Each points-changed notification compares the live score with the absolute target and completes
 * the mission once the target is reached.
 */
using UnityEngine;

public class SideMissionPoints : SideMission
{
	int deltaPointsNeeded;
	int pointsNeeded;
	
	[SerializeField]
	int forcePointsNeeded = -1;
	
	public override void StartBehaviour ()
	{
		deltaPointsNeeded = 0;
		EvaluatePointsNeeded();
		
		base.StartBehaviour();
	}

	protected override void FormatBriefingString ()
	{
		briefing = Localization.Get("ingame_sidemission_points");
		
		string pointsString = string.Empty;
		ScoreController.FormatScore(pointsNeeded, out pointsString);
		
		briefing = string.Format(briefing, pointsString);
		
	}
	
	protected override void EvaluateReward()
	{
		this.reward = this.deltaPointsNeeded;
		// Rounds up to the next thousand, and an exact multiple still gains 1000: 7500 becomes
		// 8000 and 15000 becomes 16000.
		this.reward += 1000 - this.reward % 1000;
		
		base.EvaluateReward();
	}
	
	void EvaluatePointsNeeded()
	{
		var gameplayController = GameplayController.SharedInstance;
		
		if (forcePointsNeeded >= 0)
		{
			this.deltaPointsNeeded = this.forcePointsNeeded;
			// The target is absolute: the current score, cast to int, plus the delta.
			this.pointsNeeded = (int)gameplayController.ScoreController.ActualPoints + deltaPointsNeeded;
			return;	
		}
		
		// Example: multiplier 3 asks for 15000 more points.
		this.deltaPointsNeeded = 5000 * gameplayController.ScoreController.ActualMultiplier;
		this.pointsNeeded = (int)gameplayController.ScoreController.ActualPoints + deltaPointsNeeded;
	}
	
	void ValueChanged()
	{
		if (pointsNeeded <= GameplayController.SharedInstance.ScoreController.ActualPoints)
		{
			completed = true;
			this.StopBehaviour();
		}
	}
	
	protected override void BeginListeningToEvents()
	{
		NotificationCenter.DefaultCenter.AddSubscriber(ScoreController.ActualPointsValueDidChangeNotification, this, "ValueChanged");
		base.BeginListeningToEvents();
	}
	
	protected override void EndListeningToEvents ()
	{
		NotificationCenter.DefaultCenter.RemoveSubscriber(ScoreController.ActualPointsValueDidChangeNotification, this, "ValueChanged");
		base.EndListeningToEvents();
	}
}
