/*
 * Steers along the followed spline by tilting. While the flying-phase notifications have enabled
 * input, each frame reads the horizontal axis or, on iOS and Android, the low-pass-filtered
 * accelerometer x, and eases the follow component's z rotation toward a tilt step. Subscription
 * happens in Awake; Start resets both flags to false.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
	private MegaShapeFollow followController;
	public float tiltSpeed = 2;
	private float tiltAngle;

	public float smoothTimeValue = 2;
	
	public float filterConstant = 0.1f;
	
	private Vector3 lowPassValue  = Vector3.zero;
	
	public float deadZoneThreshold = 0.01f;
	public float maxThreshold = 0.33f;
	
	private bool inputEnabled;
	public bool CanCollide
	{
		get { return inputEnabled; }
	}
	
	private bool shootingEnable;
	public bool CanShoot
	{
		get { return shootingEnable; }
	}
	
	private float filterComplement;
	
	public void Awake ()
	{
		followController = GetComponent<MegaShapeFollow>();
		
		// Sucribe player controller to notifications
		SubscribeToNotifications();
	}
	
	public void Start ()
	{
		tiltAngle = followController.rotate.z;
		// Cached once here; lowpass weights each new sample by filterConstant and the previous
		// value by this complement.
		filterComplement = (1.0f - filterConstant);
		inputEnabled = false;
		shootingEnable = false;
	}
	
	public void Update ()
	{
		if (followController.enabled && inputEnabled)
		{
			Vector3 filteredAcceleration = lowpass();
			float axis = Input.GetAxis("Horizontal");
	        
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
			{
				axis = 0.0f;
				if (filteredAcceleration.x <= -deadZoneThreshold || filteredAcceleration.x >= deadZoneThreshold)
				{
					// Values inside the dead zone stay 0. For example, with maxThreshold 0.33, a
					// filtered x of 0.165 gives axis 0.5, and anything past ±0.33 clamps to ±1.
					axis = Mathf.Clamp(filteredAcceleration.x / maxThreshold, -1.0f, 1.0f);
				}
			}
			 
			if (axis != 0.0f)
			{
				float newTilt = tiltAngle + (axis* tiltSpeed);
				// Only the fraction smoothTimeValue*deltaTime of the step is applied. At 60 fps
				// with the defaults, that is about 0.033 of 2, so full tilt adds about 0.067 per
				// frame.
				tiltAngle = Mathf.Lerp(tiltAngle, newTilt, smoothTimeValue * Time.deltaTime);
				followController.rotate.z = tiltAngle;
			}
		}
	}
	
	void SubscribeToNotifications ()
	{
		NotificationCenter nc = NotificationCenter.DefaultCenter;
		nc.AddSubscriber(GamePhaseFlyingController.FlyingGameplayWillBeginNotification, this, "FlyingGameplayWillBeginEvent");
		nc.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillEndNotification, this, "FlyingPhaseWillEndEvent");
		nc.AddSubscriber(GamePhaseFlyingController.FlyingGameplayWillOverNotification, this, "FlyingGameplayWillOverEvent");
	}
	
	void FlyingGameplayWillBeginEvent (Notification notification)
	{
		inputEnabled = true;
		shootingEnable = true;
	}
	
	void FlyingPhaseWillEndEvent (Notification notification)
	{
		inputEnabled = false;
		shootingEnable = false;
	}
	
	void FlyingGameplayWillOverEvent (Notification notification)
	{
		inputEnabled = false;
		shootingEnable = false;
	}
	
	Vector3 lowpass()
	{
		Vector3 accl = Input.acceleration;
		// Exponential moving average with the default 0.1: a sudden steady reading of 1 yields
		// 0.1, 0.19 and 0.271 on successive calls.
		lowPassValue.x = (accl.x * filterConstant) + (filterComplement * lowPassValue.x);
		lowPassValue.y = (accl.y * filterConstant) + (filterComplement * lowPassValue.y);
		lowPassValue.z = (accl.z * filterConstant) + (filterComplement * lowPassValue.z);
		return lowPassValue;
	}
}
