/*
 * Rebuilds a tunnel mesh along the extruder's trail and fades it in and out with the flying phase.
 * Extruder add and remove notifications only set a flag. LateUpdate then takes one snapshot of the
 * trail matrices, moves them into this object's local space and extrudes the source mesh along
 * them, so several changes in one frame cost a single rebuild. Flying phase start and end
 * notifications drive a UITweenAlpha fade and delayed light sounds, and ColorFadingDidFinished
 * publishes TunnelActivated.
 */
using UnityEngine;

public class TunnelController : MonoBehaviour
{
	public static readonly string TunnelActivatedNotification = "TunnelActivated";
	
	Transform xform;
	
	Mesh srcMesh;
	MeshExtrusion.Edge[] precomputedEdges;
	
	UITweenAlpha tweenAlpha;
	
	bool requiresUpdate;
	
	#region Custom members
	[SerializeField]
	AudioClip lightOnSound;
	
	[SerializeField]
	AudioClip lightOffSound;
	
	[SerializeField]
	float turnOnDelay = 3f;
	
	[SerializeField]
	float turnOffDelay = 0.5f;
	
	AudioSource lightOnSource;
	AudioSource lightOffSource;
	#endregion
	
	#region Unity Engine LifeCycle
	public void Awake ()
	{
		// Subscribing happens in Awake, but the audio sources are only added in Start; the phase
		// handlers skip any source that is still null.
		SubscribeToNotifications();
		
		this.tweenAlpha = this.GetComponent<UITweenAlpha>();
		
		this.xform = this.transform;
		
		this.srcMesh = this.GetComponent<MeshFilter>().sharedMesh;
		// Manifold edges of the shared source mesh are built once here and reused for every
		// extrusion.
		this.precomputedEdges = MeshExtrusion.BuildManifoldEdges(srcMesh);
	}
	
	public void Start()
	{
		this.lightOnSource = this.gameObject.AddComponent<AudioSource>();
		this.lightOnSource.playOnAwake = false;
		this.lightOnSource.clip = this.lightOnSound;

		this.lightOffSource = this.gameObject.AddComponent<AudioSource>();
		this.lightOffSource.playOnAwake = false;
		this.lightOffSource.clip = this.lightOnSound;		
		this.lightOffSource.pitch = 0.8f;
	}
	
	public void LateUpdate ()
	{
		if (ExtruderController.SharedInstance != null)
		{
			if (this.requiresUpdate)
			{
				Matrix4x4[] matrices = null;
				ExtruderController.SharedInstance.GetSnapshot(ref matrices);
				
				
				// The flag stays set until a snapshot arrives, so a null snapshot is tried again
				// on the next frame.
				if (matrices != null)
				{
					// Premultiplying by worldToLocalMatrix expresses the world-space snapshot
					// relative to this transform, where the mesh vertices live.
					var localize = this.xform.worldToLocalMatrix;
					
					for (var i=0 ; i<matrices.Length ; i++)
						matrices[i] = localize * matrices[i];
					
					// Writes into the MeshFilter's own mesh instance, leaving srcMesh as an
					// unchanged template.
					MeshExtrusion.ExtrudeMesh(srcMesh, GetComponent<MeshFilter>().mesh, matrices, precomputedEdges, true);
					
					this.requiresUpdate = false;
				}
			}
		}
	}
	#endregion
	
	#region Color Fading
	public void ColorFadingDidFinished()
	{
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, TunnelActivatedNotification));
	}


	#endregion
	
	#region Notifications
	void SubscribeToNotifications()
	{
		var dispatcher = NotificationCenter.DefaultCenter;
		
		dispatcher.AddSubscriber(GamePhaseFlyingController.FlyingPhaseDidBeganNotification, this, "FlyingPhaseDidBeganEvent");
		dispatcher.AddSubscriber(GamePhaseFlyingController.FlyingPhaseWillEndNotification, this, "FlyingPhaseWillEndEvent");
		
		dispatcher.AddSubscriber(ExtruderController.ExtruderWillAddSectionNotification, this, "ExtruderWillAddSectionEvent");
		dispatcher.AddSubscriber(ExtruderController.ExtruderWillRemoveSectionNotification, this, "ExtruderWillRemoveSectionEvent");		
	}

	void FlyingPhaseDidBeganEvent(Notification notification)
	{
		if (this.tweenAlpha != null)
		{
			this.tweenAlpha.enabled = true;
			
			this.tweenAlpha.from = 0f;
			this.tweenAlpha.to = 1f;
			this.tweenAlpha.delay = turnOnDelay;
			this.tweenAlpha.ResetToBeginning();
			this.tweenAlpha.PlayForward();
		}
		
		if (this.lightOnSource != null)
		{
			this.lightOnSource.PlayDelayed(this.turnOnDelay);
		}
	}
	
	void FlyingPhaseWillEndEvent()
	{
		if (this.tweenAlpha != null)
		{
			this.tweenAlpha.enabled = true;

			// Any finish callback is cleared before the fade-out, so it does not fire when the
			// tunnel goes dark.
			this.tweenAlpha.onFinished = null;
			this.tweenAlpha.from = 1f;
			this.tweenAlpha.to = 0f;
			this.tweenAlpha.delay = turnOffDelay;
			this.tweenAlpha.ResetToBeginning();
			this.tweenAlpha.PlayForward();
		}
		
		if (this.lightOffSource != null)
		{
			this.lightOffSource.PlayDelayed(this.turnOffDelay);
		}
	}
	
	/// <summary>
	/// Adds and removes are handled the same way: both only mark the mesh for a rebuild in
	/// LateUpdate.
	/// </summary>
	void ExtruderWillAddSectionEvent(ExtruderControllerNotification notification)
	{
		this.requiresUpdate = true;
	}
	
	void ExtruderWillRemoveSectionEvent(Notification notification)
	{
		this.requiresUpdate = true;
	}
	#endregion
}
