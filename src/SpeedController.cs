/*
 * Drives a staged speed. Each stage's target is topValue times that stage's entry in stagesFactor,
 * and Update eases a smoothed speed toward the target and works out how far it has got within the
 * current stage. Stage changes go through UpdateSpeedStatus, which recomputes the target and
 * publishes ActualSpeedDidChanged. Stop drops to stage 0 and zero speed, either at once or through
 * a coroutine, and publishes DidStop when the smoothed speed arrives. Stages are 0-based inside
 * the class but reported 1-based.
 */
using UnityEngine;
using System.Collections;

public class SpeedController : MonoBehaviour
{
	public static readonly string ActualSpeedDidChangedNotification = "ActualSpeedDidChanged";
	
	public static readonly string DidStopNotification = "DidStop";
	
	public float topValue = 2.0f;
	public float smoothFactor = 2.0f;
	public int stagesCount = 3;
	public int initialStage = 1;
	/// <summary>
	/// Needs at least stagesCount entries, since actualStage indexes it up to stagesCount - 1.
	/// </summary>
	public float[] stagesFactor = new float[3] {0.2f, 0.5f, 1.0f};
	
	float actualSpeed;
	float actualSmoothSpeed;
	int actualStage;
	float actualSpeedFactor;
	float actualStageFactor;
	
	bool stopping = false;
	
	#region Unity Lifecycle
	public void Awake()
	{
	}
	
	// Use this for initialization
	public void Start ()
	{		
		// initialStage is 1-based: the default 1 maps to index 0, and the result is clamped into
		// 0..stagesCount-1.
		actualStage = initialStage - 1; 
		
		if (actualStage < 0)
		{
			actualStage = 0;	
		}
		
		if (actualStage >= stagesCount)
		{
			actualStage = stagesCount - 1;	
		}
		
		UpdateSpeedStatus();
	}
	
	public void Update()
	{
		if (!stopping)
		{
			// Each frame closes a fraction smoothFactor × deltaTime of the remaining gap; at 60
			// fps with factor 2 that is about 3.3 percent.
			actualSmoothSpeed = Mathf.Lerp(actualSmoothSpeed, actualSpeed, smoothFactor * Time.deltaTime);
			
			float intermediateActualSpeed = actualSmoothSpeed;
			float intermediateTopValue = topValue * stagesFactor[actualStage];
			
			if (actualStage > 0)
			{
				// Above stage 0 the previous stage's speed is taken off both parts before dividing.
				// Example at stage 3: (1.6-1)/(2-1)=0.6.
				intermediateActualSpeed -= topValue * stagesFactor[actualStage - 1];
				intermediateTopValue -= topValue * stagesFactor[actualStage - 1];
			}
			
			actualStageFactor = Mathf.Clamp01(intermediateActualSpeed / intermediateTopValue);	
			// Clamped to 0..1 and rounded to two decimals, so 0.6049 becomes 0.6.
			actualStageFactor = Mathf.RoundToInt(actualStageFactor * 100) / 100.0f;
		}
	}
	#endregion
	
	#region External Method
	
	public void Stop(bool animated, float duration)
	{
		// Update stops smoothing while stopping is true; only the coroutine, or an unanimated stop
		// at once, then moves the smoothed speed.
		this.actualSpeed = 0;
		this.actualStage = 0;
	
		this.stopping = true;
	
		var notification = new Notification(this, ActualSpeedDidChangedNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
		
		if (animated)
		{
			StartCoroutine(PerformAnimatedStop (duration));
		}
		else
		{
			// Without animation the smoothed speed jumps straight to 0 and DidStop follows in the
			// same call.
			this.actualSmoothSpeed = this.actualSpeed;
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, DidStopNotification));
		}
	}
	
	System.Collections.IEnumerator PerformAnimatedStop (float duration)
	{
	     float elapsed = 0.0f; 
	     float startSpeed = this.actualSmoothSpeed;
		
	     while (elapsed < duration)
		 {
	         elapsed += Time.deltaTime;
	         // On the last frame elapsed can pass duration, but Lerp clamps the fraction, so the
	         // speed ends exactly at the target. A duration of 0 skips the loop and publishes
	         // DidStop on the first coroutine step.
	         float percentComplete = elapsed / duration; 
	         actualSmoothSpeed = Mathf.Lerp(startSpeed, this.actualSpeed, percentComplete);
			 yield return null;
	     }
		
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, DidStopNotification));
	}


	public void SetActualState(int stage, bool useSmooth)
	{
		actualStage = stage;
		
		if (actualStage >= stagesCount)
		{
			actualStage = stagesCount - 1;	
		}
		else if (actualStage < 0)
		{
			actualStage = 0;	
		}
		
		UpdateSpeedStatus();
		
		if (!useSmooth)
		{
			actualSmoothSpeed = actualSpeed;	
		}
	}
	
	public void IncrementSpeed()
	{
		actualStage += 1;
		
		if (actualStage >= stagesCount)
		{
			actualStage = stagesCount - 1;	
		}
		
		UpdateSpeedStatus();
	}
	
	public void DecrementSpeed()
	{
		actualStage -= 1;
		
		if (actualStage < 0)
		{
			actualStage = 0;	
		}
		
		UpdateSpeedStatus();
	}
	
	public float GetActualMaximumSpeed()
	{
		return actualSpeed;
	}
	
	public float GetActualSpeed()
	{
		return actualSmoothSpeed;	
	}
	
	public float GetActualSpeedFactor()
	{
		return actualSpeedFactor; 	
	}
	
	public int GetActualStage()
	{
		// Reported 1-based, matching initialStage.
		return actualStage + 1;	
	}
	
	public float GetActualStageFactor()
	{
		return actualStageFactor; 		
	}
	
	public void ProcessObstalceCollision(bool isGeneric)
	{
		// Unlike a stage change, a collision zeroes the smoothed speed at once, and Update then
		// eases it back up toward stage 0's target.
		this.actualSmoothSpeed = 0;
		this.actualStage = 0;
		
		UpdateSpeedStatus();
	}
	
	public bool CanSpawnBooster()
	{
		// True while a higher stage remains above the current index.
		return this.actualStage < this.stagesCount - 1;
	}
	#endregion
	
	#region Private Methods
	/// <summary>
	/// Publishes on every call, even when the stage did not change, as with IncrementSpeed at the
	/// top stage.
	/// </summary>
	void UpdateSpeedStatus()
	{
		// Update actual factor
		actualSpeedFactor = stagesFactor[actualStage];
		
		// UpdateActualSpeed
		actualSpeed = topValue * actualSpeedFactor;
		
		var notification = new Notification(this, ActualSpeedDidChangedNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
	}
	#endregion
}
