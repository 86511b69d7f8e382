/*
 * Drives the flying-phase camera from notifications: it eases the field of view toward a target
 * set by speed, shakes the camera on collisions, and switches screen effects for game over,
 * protection and freezes. Awake disables every effect component it finds and records the camera's
 * local position, which each shake offsets from and restores at its end. Each handler flips a
 * component or starts a coroutine by name, and the coroutines share the component references and
 * that rest position. FOV tracking runs from FlyingPhaseDidBegan until FlyingPhaseDidEnded sets
 * stopTracking.
 */
using UnityEngine;
using System.Collections;

public class GamePhaseFlyingCamera: MonoBehaviour 
{
	#region members
	/// <summary>
	/// Played when the phase is about to end, then stopped and cleared once it has ended; null
	/// entries are skipped both times.
	/// </summary>
	public ParticleSystem[] wormholeExitingEffects;
	
	/// <summary>
	/// Scales the per-frame lerp toward the target FOV: at 2 and 60 frames per second, each frame
	/// closes about 2 × 1/60 ≈ 3.3% of the remaining gap.
	/// </summary>
	public float              smoothFactor = 2;
	/// <summary>
	/// Field of view at a speed factor of 0, with maximumFOV at a factor of 1; a factor of 0.5
	/// gives 90 + 30 × 0.5 = 105.
	/// </summary>
	public float              minimumFOV = 90.0f;
	public float              maximumFOV = 120.0f;

	/// <summary>
	/// Seconds a collision shake lasts; offsets stay at full strength for the first half and fade
	/// to zero over the second.
	/// </summary>
	public float 			  shakeDuration = 0.5f;
	public float 			  shakeSpeed = 1.0f;
	public float 			  shakeMagnitude = 0.1f;

	/// <summary>
	/// Settings for ShakePeriodic, which jitters only the vertical axis with fresh random values
	/// each frame instead of noise.
	/// </summary>
	public float 			  periodicDuration = 0.5f;
	public float 			  periodicSpeed = 1.0f;
	public float 			  periodicMagnitude = 0.1f;

	/// <summary>
	/// Cleared when TrackCameraFOVRoutine starts and set by FlyingPhaseDidEnded; the loop checks it
	/// once per frame and then ends.
	/// </summary>
	private bool 			  stopTracking = false;
	private CC_Grayscale	  grayscaleController = null;
	private CC_RGBSplit  	  rgpSplitComponent = null;
	private CC_Wiggle    	  wiggleComponent = null;
	private CC_FastVignette   fastVignetteComponent = null;
	private Camera            controlledCamera = null;
	/// <summary>
	/// Rest position captured in Awake; both shake routines offset from it and write it back when
	/// they finish, so a local position set elsewhere after Awake is overwritten by the next shake.
	/// </summary>
	private Vector3		      originalCamPos = Vector3.zero;
	private Transform		  cameraXform = null;
	private AudioSource		  audioSource = null;
	#endregion

	public void Awake()
	{
		SubscribeToNotifications ();
		
		controlledCamera = GetComponent<Camera>();
		cameraXform = controlledCamera.transform;
		originalCamPos = cameraXform.localPosition;
		
		grayscaleController = GetComponent<CC_Grayscale>();
		// Every effect starts disabled and is switched on only by its handler or coroutine; a
		// missing component just leaves that effect out.
		if (grayscaleController != null)
			grayscaleController.enabled = false;

		rgpSplitComponent = GetComponent<CC_RGBSplit>();
		if (rgpSplitComponent != null)
			rgpSplitComponent.enabled = false;

		wiggleComponent = GetComponent<CC_Wiggle>();
		if (wiggleComponent != null)
			wiggleComponent.enabled = false;

		fastVignetteComponent = GetComponent<CC_FastVignette>();
		if (fastVignetteComponent != null)
			fastVignetteComponent.enabled = false;

		audioSource = GetComponent<AudioSource>();
	}

	public void OnDestroy()
	{
		// Ends any FOV, shake, vignette or fade coroutine still running, so none of them touches
		// the camera or its components after destruction.
		StopAllCoroutines();
	}
	
	#region public
	/// <summary>
	/// Any running shake is stopped first, so a new hit restarts the shake rather than stacking
	/// offsets; passing false leaves a running shake to end at its rest position. String-based
	/// StartCoroutine is needed here because StopCoroutine by name only stops coroutines started
	/// by name.
	/// </summary>
	public void StartShaking(bool processCollision, float magnitudeFactor)
	{
		if (!processCollision)
			return;
		StopCoroutine("ShakePeriodic");
		StopCoroutine("ShakePerlin");
		
		StartCoroutine("ShakePerlin", magnitudeFactor);
	}
	#endregion

	#region subscriptions
	void SubscribeToNotifications()
	{
		NotificationCenter notificationCenter = NotificationCenter.DefaultCenter;	
		notificationCenter.AddSubscriber (GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
		notificationCenter.AddSubscriber (GamePhaseFlyingController.FlyingPhaseDidEndedNotification, this, "FlyingPhaseDidEndedEvent");
		notificationCenter.AddSubscriber (GamePhaseFlyingController.FlyingPhaseWillEndNotification, this, "FlyingPhaseWillEndEvent");
		notificationCenter.AddSubscriber (GamePhaseFlyingController.FlyingGameplayWillOverNotification, this, "FlyingGameplayWillOverEvent");	
		notificationCenter.AddSubscriber (GameplayController.GameHasBeenFreezedNotification, this, "GameHasBeenFreezedEvent");
		notificationCenter.AddSubscriber (GameplayController.GameHasBeenUnfreezedNotification, this, "GameHasBeenUnfreezedEvent");
		notificationCenter.AddSubscriber (EntityController.EntityDidCollideWithPlayerNotification, this, "EntityDidCollideWithPlayerEvent");	
		notificationCenter.AddSubscriber (ProtectionController.ProtectionStatusDidChangedNotification, this, "ProtectionStatusDidChangedEvent");
	}

	void FlyingPhaseDidBeganEvent(Notification notification)
	{
		// Undoes what PerformGameOverEffect left: the grayscale is disabled and its amount reset
		// to 0.
		if (grayscaleController != null)
		{
			grayscaleController.enabled = false;
			grayscaleController.amount = 0.0f;
		}
		if (rgpSplitComponent != null)
			rgpSplitComponent.enabled = false;
		if (wiggleComponent != null)
			wiggleComponent.enabled = false;

		if (controlledCamera != null)
			StartCoroutine("TrackCameraFOVRoutine");
	}

	void FlyingPhaseDidEndedEvent(Notification notification)
	{
		// Ends TrackCameraFOVRoutine at its next frame check; the FOV stays wherever it had eased
		// to.
		stopTracking = true;

		foreach (ParticleSystem ps in wormholeExitingEffects)
		{
			if (ps == null)
				continue;
			
			// Clear as well as Stop removes particles already emitted, so the exit effect vanishes
			// at once instead of dying out.
			ps.Stop();
			ps.Clear();
		}
	}

	void FlyingPhaseWillEndEvent(Notification notification)
	{
		foreach (ParticleSystem ps in wormholeExitingEffects)
		{
			if (ps == null)
				continue;

			ps.Play();
		}

		if (audioSource != null)
			audioSource.PlayDelayed(0.5f);
	}

	/// <summary>
	/// Shake happens only when the hit's energy type mismatches the shield: in Survival a positive
	/// shield shakes on TypeB and a negative one on TypeA, and Generic always shakes. In Shooter a
	/// Protection hit shakes at a fifth of full strength.
	/// </summary>
	void EntityDidCollideWithPlayerEvent(Notification notification)
	{
		EntityController entity = (EntityController)notification.Publisher;
		if (entity != null)
		{
			bool shouldShake = true;
			float magnitudeFactor = 1.0f;

			// Example: in Survival with the shield positive, a TypeA hit gives shouldShake false
			// and a TypeB hit true; in any other mode shouldShake stays true, so every hit shakes.
			AppManager.GameModes gameMode = AppManager.DefaultManager.CurrentGameMode;
			EntityController.EnergyTypes entityType = entity.EnergyType;
			if (gameMode == AppManager.GameModes.Survival)
			{
				if (entityType != EntityController.EnergyTypes.Generic)
				{
					bool isPositive = GameplayController.SharedInstance.ShieldController.IsPositiveMode;
					shouldShake = (isPositive && entityType == EntityController.EnergyTypes.TypeB) || (!isPositive && entityType == EntityController.EnergyTypes.TypeA);
				}
			}
			else if (gameMode == AppManager.GameModes.Shooter)
			{
				if (entityType == EntityController.EnergyTypes.Protection)
				{
					// With the default shakeMagnitude the noise multiplier becomes 0.1 × 0.2 =
					// 0.02 instead of 0.1.
					magnitudeFactor = 0.2f;
				}
			}

			StartShaking(shouldShake, magnitudeFactor);
		}	
	}

	void FlyingGameplayWillOverEvent(Notification notification)
	{
		GamePhaseFlyingController flyingController = (GamePhaseFlyingController)notification.Publisher;
		// The fade length comes from the publisher, so it matches the gameoverDuration that
		// controller uses to stop speed and music.
		float duration = flyingController.gameoverDuration;
		
		if (grayscaleController != null)
			StartCoroutine("PerformGameOverEffect", duration);
	}

	void ProtectionStatusDidChangedEvent(Notification notification)
	{
		// Wiggle follows the protection flag only when uber effects are allowed; otherwise this
		// handler never enables it.
		bool canUseUberEffects = AppManager.DefaultManager.CanUseUberEffects();
		if (canUseUberEffects && wiggleComponent != null)
		{
			ProtectionController protectionController = (ProtectionController)notification.Publisher;
			if (protectionController != null)
				wiggleComponent.enabled = protectionController.IsActive;
		}
	}

	void GameHasBeenFreezedEvent(Notification notification)
	{
		if (fastVignetteComponent != null)
		{
			// The vignette is on only while frozen; unfreezing disables it, and
			// AnimateFastVignetteHelper ends when it sees that.
			fastVignetteComponent.enabled = true;

			StopCoroutine("AnimateFastVignetteHelper");
			// Started by name, so the stop above ends a coroutine from an earlier freeze.
			StartCoroutine("AnimateFastVignetteHelper");
		}
	}

	void GameHasBeenUnfreezedEvent(Notification notification)
	{
		if (fastVignetteComponent != null)
			fastVignetteComponent.enabled = false;
	}
	#endregion

	#region helpers
	IEnumerator AnimateFastVignetteHelper()
	{
		Perlin perlin = new Perlin ();
		bool stop = false;
		float radius = 0.12f;
		float lerpTime = 0.9f;
		float x = 0.5f;
		float y = 0.5f;
		
		while(!stop)
		{
			Vector2 offset = UnityEngine.Random.insideUnitCircle * radius;
			// Exponential smoothing: Lerp(offset, x, 0.9) equals 0.1 × offset + 0.9 × x, with
			// offsets inside a circle of radius 0.12. Since x and y start at 0.5, the centre
			// starts near (0.95, 0.95) and settles to within about 0.12 of (0.5, 0.5).
			x = Mathf.Lerp(offset.x, x, lerpTime);
			y = Mathf.Lerp(offset.y, y, lerpTime);

			fastVignetteComponent.center = new Vector2(0.5f + x, 0.5f + y);
			// Checked after the write, so the loop ends on the resume after the frame where the
			// component was found disabled.
			stop = !fastVignetteComponent.enabled;

			yield return null;
		}

		perlin = null;
	}

	/// <summary>
	/// Ramps grayscale from 0 to 1 over duration; with 1 s and 0.25 s elapsed the amount is 0.25.
	/// Mathf.Lerp clamps, so the last frame's overshoot still gives 1, and the effect then stays at
	/// full grayscale. A duration of 0 or less skips the loop and only enables the component.
	/// </summary>
	IEnumerator PerformGameOverEffect(float duration)
	{
		float elapsed = 0f;		
		grayscaleController.enabled = true;
		
		while(elapsed < duration)
		{
			elapsed += Time.deltaTime;
			float percentComplete = elapsed / duration;
			float value = Mathf.Lerp(0.0f, 1.0f, percentComplete);
			
			grayscaleController.amount = value;
			yield return null;
		}
	}

	/// <summary>
	/// Reads the speed factor every frame, so the FOV follows speed changes with a lag set by
	/// smoothFactor.
	/// </summary>
	IEnumerator TrackCameraFOVRoutine()
	{
		stopTracking = false;

		while(!stopTracking)
		{
			SpeedController speedController = GameplayController.SharedInstance.SpeedController;
			float speedFactor = speedController.GetActualSpeedFactor();
			
			float currentFOV = controlledCamera.fieldOfView;
			float targetFOV = minimumFOV + (maximumFOV - minimumFOV) * speedFactor;	
			// Mathf.Lerp clamps its t, so a frame where smoothFactor × deltaTime reaches 1 snaps
			// straight to the target.
			controlledCamera.fieldOfView = Mathf.Lerp(currentFOV, targetFOV, smoothFactor * Time.deltaTime);
			
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator ShakePerlin(float magnitudeFactor)
	{
		bool canUseUberEffects = AppManager.DefaultManager.CanUseUberEffects();
		if (canUseUberEffects && rgpSplitComponent != null)
			rgpSplitComponent.enabled = true;

		float elapsed = 0f ;
		// A random start point in the noise gives each shake a different path; alpha then advances
		// by shakeSpeed over the whole shake, 1 unit across 0.5 s with the defaults.
		float randomStart = Random.Range(-1000.0f, 1000.0f);
		Perlin perlin = new Perlin ();
	
		while(elapsed < shakeDuration)
		{
			elapsed += Time.deltaTime;
			float percentComplete = elapsed / shakeDuration;	
			// Damper is 1 up to percentComplete 0.5, then falls linearly: 0.5 at 0.75, and 0 at 1
			// and beyond, since elapsed can pass shakeDuration on the last frame.
			float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);
			float alpha = randomStart + shakeSpeed * percentComplete;

			float x = perlin.Noise(alpha, 0.0f, 0.0f);
			float y = perlin.Noise(0.0f, alpha, 0.0f);
			x *= shakeMagnitude * magnitudeFactor * damper;
			y *= shakeMagnitude * magnitudeFactor * damper;
			
			cameraXform.localPosition = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);
			yield return null;
		}

		// Snaps back to the rest position, dropping whatever offset the last frame left.
		cameraXform.localPosition = originalCamPos;
		
		// Uses the flag captured at the start, so the split is turned off only by a run that
		// turned it on.
		if (canUseUberEffects && rgpSplitComponent != null)
			rgpSplitComponent.enabled = false;

		perlin = null;
	}

	IEnumerator ShakePeriodic()
	{
		float elapsed = 0f ;

		while(elapsed < periodicDuration)
		{
			elapsed += Time.deltaTime;
			float percentComplete = elapsed / periodicDuration;	
			// Full strength until 75% of periodicDuration, then a linear fade to 0; at 87.5% the
			// damper is 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

			// Uniform value in [-1, 1], drawn again every frame and scaled by periodicMagnitude.
			float y = UnityEngine.Random.value * 2.0f - 1.0f;
			y *= periodicMagnitude * damper;

			cameraXform.localPosition = new Vector3(originalCamPos.x, originalCamPos.y + y, originalCamPos.z);
			yield return null;
		}

		cameraXform.localPosition = originalCamPos;
	}
	#endregion
}
