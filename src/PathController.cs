using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the flight path from a prefab spline and bends it with sine waves on X and Y.
/// </summary>
public class PathController : MonoBehaviour
{
    [System.Serializable]
    public class RandomizerParameters
    {
		public float minimumTX = 10;
        public float maximumTX = 20;
		public float minimumAX = 90;
        public float maximumAX = 120;
        
		public float minimumTY = 5;
        public float maximumTY = 15;
		public float minimumAY = 20;
        public float maximumAY = 50;
	}
	
	public static readonly string ControlledSplineHasBeenCreatedNotification = "ControlledSplineHasBeenCreated";
	public static readonly string ControlledSplineHasBeenDestroyedNotification = "ControlledSplineHasBeenDestroyed";
	
	// Prefab to create the path dynamically
	public GameObject splinePrefab;

	// Range and randomizer parameters
    public RandomizerParameters randomizerParameters = new RandomizerParameters();

    /// <summary>
    /// Knots before this index are left untouched, keeping the path start fixed; the wave phase
    /// starts at zero here.
    /// </summary>
    public int pivotKnotIndex = 2;
	
	private float periodX;
	private float amplitudeX;
	private float periodY;
	private float amplitudeY;

	// Private properties
	private MegaShape splineShape;
	public MegaShape CurrentSpline
	{
		get { return splineShape; }
	}
		
    public void Awake()
    {
		// Create the path only when needed the first time
		SubscribeToNotifications();
		
		// Mark as need to regenerate path
		splineShape = null;
	}
	
    public void Start()
    {
        if(splinePrefab == null)
        {
            enabled = false;
            return;
        }
	}
	
	void SubscribeToNotifications ()
	{
		NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillBeginNotification, this, "FlyingPhaseWillBeginEvent");
		NotificationCenter.DefaultCenter.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidEndedNotification, this, "FlyingPhaseDidEndedEvent");
	}
	
	void FlyingPhaseWillBeginEvent (Notification notification)
	{
		// Generate the path before the phase begins
		StartCoroutine(GenerateSpline());
	}
	
	void FlyingPhaseDidEndedEvent (Notification notification)
	{
		// Destroy the path when the phase finish
		DestroySpline();
	}
	
	IEnumerator GenerateSpline ()
	{
		if (splineShape == null)
		{
			// Created only once per flight; DestroySpline clears splineShape so the next flight
			// builds a fresh one.
			GameObject splineGameObject = Instantiate(splinePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			splineGameObject.transform.parent = transform;
			splineShape = GetComponentInChildren<MegaShape>();
			ApplyModifier();
			// Listeners are told only a frame later, after the new spline is in place.
			yield return new WaitForEndOfFrame();
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ControlledSplineHasBeenCreatedNotification));
		}
	}
	
	public void DestroySpline ()
	{
		if (splineShape != null)
		{
			// Destroyed immediately so a new path can be created in the same frame without finding
			// the old one.
			DestroyImmediate(splineShape.gameObject);
			splineShape = null;
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, ControlledSplineHasBeenDestroyedNotification));
		}
	}
	 
	private void ApplyModifier()
	{
		// No spline
		if (splineShape == null)
		{
			return;
		}
		
		// No splines
		if (splineShape.splines.Count <= 0)
		{
			return;
		}
		
		// Random values
		periodX = UnityEngine.Random.Range(randomizerParameters.minimumTX, randomizerParameters.maximumTX);
		amplitudeX = UnityEngine.Random.Range(randomizerParameters.minimumAX, randomizerParameters.maximumAX);
		periodY = UnityEngine.Random.Range(randomizerParameters.minimumTY, randomizerParameters.maximumTY);
		amplitudeY = UnityEngine.Random.Range(randomizerParameters.minimumAY, randomizerParameters.maximumAY);
		
		// Get the first spline
		MegaSpline spline = splineShape.splines[0];
		
		// Find the last knot which we're going to smooth, in case you know it you can hardcode it.
		int lastKnot = spline.knots.Count - 1;
				
		// Total length of the entire spline
		float totalLength = spline.length;
		
		// Lengths below are measured from this knot, so per goes from 0 at the pivot towards 1 at
		// the end.
		float pivotLength = spline.knots[pivotKnotIndex].length;
		
		totalLength -= pivotLength;
		
		// Loop all knots
		float angle = 0.0f;
		// The last knot is excluded so the path end keeps its position.
		for (int i = pivotKnotIndex; i < lastKnot; i++)
		{
			// current knot
			MegaKnot knot = spline.knots[i];
			
			// Get length of current spline point
			float length = knot.length - pivotLength;
	
			// Work out in percent where along the path we are
			float per = length / totalLength;
	
			// convert percent to angle
			angle = (360.0f * per);
	
			// Use sin to get a value between 0..1..0..-1..0
			float sinx = Mathf.Sin(periodX * Mathf.Deg2Rad * angle) * amplitudeX;
			float siny = Mathf.Sin(periodY * Mathf.Deg2Rad * angle) * amplitudeY;
			
			// Update the current knot position
			knot.p.x += sinx;
			knot.p.y += siny;
		}
			
		// Re smooth vectors
		splineShape.AutoCurve(0);
	}
}
