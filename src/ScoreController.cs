/*
 * Keeps the run's score and a score multiplier, and publishes through NotificationCenter's default
 * center whenever points or multiplier progress change. UpdateScore turns a speed factor into
 * points scaled by pointsFactor and the multiplier. PushMultiplier fills a fractional status that
 * adds one to the multiplier each time it passes 1, and PopMultiplier empties that status and
 * lowers the multiplier. Start sets the multiplier back to 1, so a rookie rank applied before
 * Start is lost.
 */
using UnityEngine;

public class ScoreController : MonoBehaviour
{
	[SerializeField]
	private long points = 0;
	
	public static readonly string ActualMultiplierValueDidChangeNotification = "ActualMultiplierValueDidChange";
	public static readonly string ActualPointsValueDidChangeNotification = "ActualPointsValueDidChange";
	
	private float multiplierStatus;
	private int multiplier;
	
	public float multiplierIncrementUnit = 0.1f;
	public int pointsFactor = 10;
	
	private float multiplierIncrementBooster = 1.0f;
	
	public long ActualPoints
	{
		get
		{
			return this.points;
		}
	}
	
	public float ActualMultiplierStatus
	{
		get
		{
			return this.multiplierStatus;
		}
	}
	
	public int ActualMultiplier
	{
		get
		{
			return this.multiplier;
		}
	}
	
	// Use this for initialization
	public void Start ()
	{
		this.points = 0;
		this.multiplier = 1;
		this.multiplierStatus = 0.0f;
	}
	
	public void ApplyRank(UserProfile.Rank rank)
	{
		if (rank == UserProfile.Rank.rookie)
		{
			this.multiplier = 2;
		}
		else if (rank == UserProfile.Rank.professor)
		{
			this.multiplierIncrementBooster = 2.0f;
		}
	}
	
	public void UpdateScore(int speedFactor)
	{
		// A zero or negative speed factor counts as 1; pointsFactor 10, speed 3 and multiplier 2
		// give 60 points.
		if (speedFactor <= 0) speedFactor = 1;
		
		int newValue = this.pointsFactor * speedFactor * this.multiplier;
		
		this.IncrementPoints(newValue);
	}
	
	public void IncrementPoints(int newValue)
	{
		this.points += newValue;
		
		// Capped at 999999999, the largest value FormatScore's nine digits can show.
		if (this.points > 999999999)
		{
			this.points = 999999999;
		}
		
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ActualPointsValueDidChangeNotification));
	}
	
	public void IncreaseMultiplier(int incrementValue)
	{
		this.multiplier += incrementValue;
		ClampValue();
	}
	
	public void PushMultiplier()
	{
		this.multiplierStatus += this.multiplierIncrementUnit * this.multiplierIncrementBooster;
		
		// The status must be strictly above 1; after the multiplier rises, the excess over 1
		// carries into the next fill.
		if (this.multiplierStatus > 1.0f){
			this.multiplier += 1;
			ClampValue();
			this.multiplierStatus -= 1.0f;
		}
		
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ActualMultiplierValueDidChangeNotification));
	}
	
	public void PopMultiplier(bool isGenericObstacles)
	{
		this.multiplierStatus = 0.0f;
		
		if (isGenericObstacles)
		{
			// Generic obstacles halve with integer division (5 becomes 2, 1 becomes 0 and is then
			// clamped to 1); other hits take off one.
			this.multiplier /= 2;
		}
		else
		{
			this.multiplier -= 1;
		}
		
		ClampValue();
		
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ActualMultiplierValueDidChangeNotification));
	}
	
	/// <summary>
	/// Keeps the multiplier in 1..99, turning anything at or below 0 into 1.
	/// </summary>
	void ClampValue()
	{
		if (this.multiplier > 99)
		{
			this.multiplier = 99;
		}
		else if (this.multiplier <= 0)
		{
			this.multiplier = 1;	
		}
	}
	
	public static void FormatScore(long scoreValue, out string scoreText)
	{
		// Pads to nine digits in groups of three, then turns the separators into dots: 1234567
		// becomes 001.234.567.
		var formattedString = string.Format("{0:000-000-000}", scoreValue);
		scoreText = formattedString.Replace("-", ".");
	}
}
