/*
 * Tracks a shield's energy level and its positive or negative mode, and announces each change
 * through NotificationCenter's default center. Minigames and phase changes add energy, and Consume
 * removes a fixed amount per obstacle hit, sending an extra notification when the level would fall
 * below zero. ApplyRank changes the starting level, the gain multiplier, or whether phase-change
 * gains apply. Start sets the level to initialEnergy, so a guru rank applied before Start is
 * overwritten.
 */
using UnityEngine;

public class ShieldController : MonoBehaviour
{
	public enum ShieldModes{
		Positive,
		Negative
	}
	
	public static readonly string ActualShieldModeDidChangeNotification = "ActualShieldModeDidChange";
	public static readonly string ActualShieldStatusDidChangeNotification = "ActualShieldStatusDidChange";
	
	public static readonly string ShieldHasBeenConsumedNotification = "ShieldHasBeenConsumed";
	
	public float decrementUnit = 0.2f;
	/// <summary>
	/// Taken per generic obstacle hit; by default twice decrementUnit, which applies to other hits.
	/// </summary>
	public float genericDecrementUnity = 0.4f;
	
	public float initialEnergy = 0.5f;
	public float maxEnergy = 1.5f;
	
	private float incrementBooster = 1.0f;
	
	private float shieldStatus;
	private ShieldModes mode;
	
	/// <summary>
	/// Only the scientist rank sets this; without it IncreaseByPhaseChange does nothing.
	/// </summary>
	bool allowPhaseChange;
	
	#region Custom members
	[SerializeField]
	AudioClip changeShieldEffect;
	AudioSource audioSource;
	#endregion
	
	public float ActualShieldStatus
	{
		get
		{
			return this.shieldStatus;
		}
	}

	public bool IsPositiveMode
	{
		get
		{
			return this.mode == ShieldModes.Positive ? true : false;
		}
	}
	
	public bool StillActive
	{
	    get
		{
			return this.shieldStatus > 0.0f;
		}
	}

	// Use this for initialization
	public void Start ()
	{
		mode = ShieldModes.Positive;
		shieldStatus = this.initialEnergy;
		
		// A new AudioSource is added each time Start runs; with playOnAwake off it plays only from
		// ToggleShieldMode.
		audioSource = this.gameObject.AddComponent<AudioSource>();
		
		if (audioSource)
		{
			audioSource.clip = changeShieldEffect;
			audioSource.playOnAwake = false;	
		}
	}
	
	public void ApplyRank(UserProfile.Rank rank)
	{
		if (rank == UserProfile.Rank.guru)
		{
			this.shieldStatus = 1.0f;
		}
		else if (rank == UserProfile.Rank.expert)
		{
			this.incrementBooster = 2.0f;
		}
		else if (rank == UserProfile.Rank.scientist)
		{
			this.allowPhaseChange = true;
		}
	}
	
	public void ToggleShieldMode()
	{
		this.mode = this.IsPositiveMode ? ShieldModes.Negative : ShieldModes.Positive;
		
		if (this.audioSource != null)
		{
			this.audioSource.Play();
		}
		
		var notification = new Notification(this, ActualShieldModeDidChangeNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);		
	}
	
	public void IncreaseByMinigame(float incrementUnitValue, bool allowOverflow)
	{
		// With allowOverflow the gain is added with no cap. Otherwise it applies only while the
		// level is below 1 and is capped at 1, so a level already above 1 stays as it is. Example:
		// 0.8 plus 0.3 with booster 2 gives 1.4, capped to 1. The status notification is sent in
		// every case.
		float actualIncrementValue = incrementUnitValue * this.incrementBooster;
		
		if (allowOverflow)
		{
			this.shieldStatus += actualIncrementValue;
		}
		else if (this.shieldStatus < 1.0f)
		{
			this.shieldStatus += actualIncrementValue;
			
			if (this.shieldStatus > 1.0f)
			{
				this.shieldStatus = 1.0f;
			}
		}
		
		var notification = new Notification(this, ActualShieldStatusDidChangeNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
	}
	
	public void IncreaseByPhaseChange(float incrementUnitValue)
	{
		if (this.allowPhaseChange)
		{
			float newStatus = this.shieldStatus + incrementUnitValue;
			
			// The gain is kept only if the result stays below 1 and is never partly applied: 0.7
			// plus 0.4 is dropped and no notification is sent.
			if (newStatus < 1.0f)
			{
				this.shieldStatus = newStatus;
				
				var notification = new Notification(this, ActualShieldStatusDidChangeNotification);
				NotificationCenter.DefaultCenter.PublishNotification(notification);
			}
		}
	}
	
	public void Consume(bool isGenericObstacles)
	{
		float decrementValue = this.decrementUnit;
		
		if (isGenericObstacles)
		{
			decrementValue = this.genericDecrementUnity;
		}
		
		this.shieldStatus -= decrementValue; 
		
		// Going below zero clamps to 0 and publishes ShieldHasBeenConsumed before the status
		// notification; landing exactly on 0 publishes only the status notification.
		if (this.shieldStatus < 0.0f)
		{
			this.shieldStatus = 0.0f;
			
			var notificationShield = new Notification(this, ShieldHasBeenConsumedNotification);
			NotificationCenter.DefaultCenter.PublishNotification(notificationShield);
		}
		
		var notification = new Notification(this, ActualShieldStatusDidChangeNotification);
		NotificationCenter.DefaultCenter.PublishNotification(notification);
	}
}
