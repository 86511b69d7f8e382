/*
 * Drives a MegaShapeFollow along the current path spline and keeps its speed in step with
 * gameplay. The follower stays disabled until StartFollow switches it on; StopFollow switches it
 * off, ends any speed tracking and puts the object back at the world origin. StartTrackingSpeed
 * runs a per-frame coroutine that copies the speed controller's value into the follower until
 * StopFollow sets stopTracking. Spline creation and destruction notifications make it point the
 * follower's first target at the path controller's current spline.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MegaShapeFollow))]
public class FollowPathController : MonoBehaviour
{
	public float speed = 2.0f;
	public bool trackSpeed = true;
	public bool smoothSpeedChanges = true;

#pragma warning disable 0414
	public bool waitFollowSignal = false;
#pragma warning restore 0414
	
	private bool stopTracking = false;

	private MegaShapeFollow followController = null;
	private PathController pathController = null;

	public void Awake()
	{
		followController = GetComponent<MegaShapeFollow>();
		SubscribeToNotifications();
	}
		
	public void Start()
	{
		// With no follower the whole component turns itself off.
		if(followController == null)
		{
			this.enabled = false;
		}
		else
		{
			followController.enabled = false;
		
			GameObject pathControllerObject = GameObject.FindGameObjectWithTag("PathController");
			if(pathControllerObject)
			{
				pathController = pathControllerObject.GetComponent<PathController>();
			}
		}
	}
	
	public void OnDestroy()
	{
		StopAllCoroutines();
	}
	
	public void StartFollow(float speed)
	{
		this.speed = speed;
		if(followController != null)
		{
			// Only the change from disabled to enabled configures the follower; calling again
			// while following updates this.speed but not the follower's speed.
			if(followController.enabled == false)
			{
				followController.enabled = true;
				followController.Alpha = 0.0f;
				followController.speed = this.speed;
				followController.loopmode = MegaRepeatMode.Clamp;
			}
		}
	}
	
	public void StopFollow()
	{
		if(followController != null)
		{
			if(followController.enabled)
			{
				followController.Alpha = 0.0f;
				followController.enabled = false;
				// Ends a running TrackSpeedRoutine at its next loop check.
				stopTracking = true;
				
				gameObject.transform.position = Vector3.zero;
				gameObject.transform.rotation = Quaternion.identity;
			}
		}
	}
	
	public void StartTrackingSpeed()
	{
		if(trackSpeed)
		{
			StartCoroutine(TrackSpeedRoutine(smoothSpeedChanges));
		}
	}
	
	/// <summary>
	/// With useSmooth the current speed replaces the maximum; the maximum is still read on each
	/// pass.
	/// </summary>
	public IEnumerator TrackSpeedRoutine(bool useSmooth)
	{
		// Each start clears the flag, so a StopFollow that came before this call does not stop the
		// new loop.
		stopTracking = false;
		
		while(!stopTracking)
		{			
			SpeedController controller = GameplayController.SharedInstance.SpeedController;
			float newSpeed = controller.GetActualMaximumSpeed();
			
			if(useSmooth)
			{								
				newSpeed = controller.GetActualSpeed();
			}
			
			followController.speed = newSpeed;	
			speed = newSpeed;
			
			yield return new WaitForEndOfFrame();
		}
		
		yield break;
	}
	
	private void SubscribeToNotifications()
	{
		NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;
		
		notificationCenter.AddSubscriber(PathController.ControlledSplineHasBeenCreatedNotification, this, "ControlledSplineHasBeenCreatedEvent");
		notificationCenter.AddSubscriber(PathController.ControlledSplineHasBeenDestroyedNotification, this, "ControlledSplineHasBeenDestroyedEvent");
	}
	
	private void ControlledSplineHasBeenCreatedEvent(Notification notification)
	{
		UpdateSplineData();
	}
	
	private void ControlledSplineHasBeenDestroyedEvent(Notification notification)
	{
		UpdateSplineData();
	}
	
	/// <summary>
	/// The path controller is looked up again here because a spline notification can arrive after
	/// Awake subscribed but before Start found it. Only the first target is updated.
	/// </summary>
	public void UpdateSplineData()
	{
		if(followController != null)
		{
			if(pathController == null)
			{
				GameObject pathControllerObject = GameObject.FindGameObjectWithTag("PathController");
				if(pathControllerObject)
				{
					pathController = pathControllerObject.GetComponent<PathController>();
				}	
			}
			
			MegaPathTarget followTarget = followController.Targets[0];
			if(followTarget != null)
			{
				followTarget.shape = pathController.CurrentSpline;
			}
		}						
	}	
}
