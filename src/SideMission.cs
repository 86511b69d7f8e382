/*
 * Base for side missions, run as StartBehaviour and then StopBehaviour. Start computes the reward
 * and briefing through overridable hooks, clears completed, subscribes through
 * BeginListeningToEvents and publishes SideMissionStarted. Stop unsubscribes and publishes the
 * completed event only when a subclass has set completed before calling the base StopBehaviour.
 */
using UnityEngine;

public class SideMission : MonoBehaviour
{
	#region Public Java-like events
	public static string SideMissionStartedEvent = "SideMissionStarted";
	public static string SideMissionCompletedEvent = "SideMissionCompletedEvent";
	#endregion
	
	#region Private Members
	protected bool completed = false; 
	
	protected int reward = 0;
	protected string briefing = string.Empty;
	
	bool isWorking;
	#endregion
	
	#region Public Properties
	public string Briefing
	{
		get
		{
			return this.briefing;
		}
	}
	
	public int Reward
	{
		get
		{
			return this.reward;
		}
	}
	
	public GamePhaseFlyingController Controller{
		get;
		set;
	}
	
	[SerializeField]
	int forceReward = 0;
	#endregion
	
	#region Lifecycle
	public virtual void StartBehaviour()
	{
		this.EvaluateReward();
		this.FormatBriefingString();
		this.completed = false;
		isWorking = true;
		
		this.BeginListeningToEvents();
		
		var notification = new Notification(this, SideMissionStartedEvent);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
		
		Debug.Log("SideMission " + this.name + " started: reward = " + this.reward);
	}
	
	public virtual void StopBehaviour()
	{
		// Guards against a second stop, such as a mission stopping itself and then being stopped
		// again, so unsubscribing and the completed event happen once per start.
		if(!isWorking)
			return;
		
		this.EndListeningToEvents();
		
		if (this.completed)
		{
			var notification = new Notification(this, SideMissionCompletedEvent);
			NotificationCenter.DefaultCenter.PublishNotification(notification);
		}
		
		isWorking = false;
	}
	
	protected virtual void FormatBriefingString(){
	}
	
	protected virtual void EvaluateReward()
	{
		// A positive inspector forceReward replaces whatever a subclass computed, which is why
		// subclass overrides call this last.
		if (forceReward > 0)
		{
			reward = forceReward;
		}
	}
	
	protected virtual void BeginListeningToEvents()
	{
	}
	
	protected virtual void EndListeningToEvents()
	{
	}
	#endregion
}
