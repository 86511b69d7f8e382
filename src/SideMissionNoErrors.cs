/*
 * Side mission that fails if the shield is fully consumed while it runs. A ShieldHasBeenConsumed
 * notification marks an error and stops the mission at once; stopping without one counts as
 * completed.
 */
using UnityEngine;

public class SideMissionNoErrors : SideMission
{
	bool error = false;
	
	public override void StartBehaviour ()
	{
		error = false;
		
		base.StartBehaviour();
	}
	
	public void Error()
	{
		error = true;
		StopBehaviour();
	}
	
	public override void StopBehaviour ()
	{
		completed = !error;
		
		base.StopBehaviour();
	}
	
	protected override void EvaluateReward()
	{
		// The phase count is clamped to 1..10, so the reward ranges from 5000 to 50000 even before
		// any flying phase.
		this.reward = 5000 * Mathf.Clamp(GameplayController.SharedInstance.PlaythroughFlyingPhaseTimes,1,10);
		
		base.EvaluateReward();
	}
	
	protected override void FormatBriefingString()
	{
		this.briefing = Localization.Get("ingame_sidemission_noerrors");
	}
	
	protected override void BeginListeningToEvents ()
	{
		base.BeginListeningToEvents ();
		NotificationCenter.DefaultCenter.AddSubscriber(ShieldController.ShieldHasBeenConsumedNotification, this, "Error");
	}
	
	protected override void EndListeningToEvents ()
	{
		base.EndListeningToEvents();
		NotificationCenter.DefaultCenter.RemoveSubscriber(ShieldController.ShieldHasBeenConsumedNotification, this, "Error");
	}
}
