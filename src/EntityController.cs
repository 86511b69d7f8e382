/*
 * Places a lane entity along the track and reports what happens to it through notifications. Spawn
 * asks ExtruderController for a snapshot of matrices, rebuilds the trail mesh along them in local
 * space, puts the obstacle mesh at the last matrix, shows the mesh that matches the energy type
 * and starts a coroutine that checks every trackingTime seconds whether the obstacle has fallen
 * behind the camera. Player contact goes through ProcessCollision and a same-type bullet through
 * DestroySelf; these paths, like the tracking check, end by publishing notifications with this
 * controller as publisher. Awake must run before Spawn, since it caches the transform, the source
 * trail mesh and its edges.
 */
using UnityEngine;
using System.Collections;

public class EntityController : MonoBehaviour
{
	public enum EnergyTypes
	{
		Generic,
		TypeA,
		TypeB,
		SpeedBooster,
		Special,
		Protection
	}
	
	/// <summary>
	/// Subscribers match on these exact strings; every notification below is published with this
	/// controller as its publisher.
	/// </summary>
	public static readonly string EntityDespawnedNotification = "EntityDespawned";
	public static readonly string EntityDidCollideWithPlayerNotification = "EntityDidCollideWithPlayer";
	public static readonly string EntityDidCollideWithBulletNotification = "EntityDidCollideWithBullet";
	public static readonly string EntityDidCollideUnderProtectionNotification = "EntityDidCollideUnderProtection";

	public int ActualLane { get { return lane; } }
	public EnergyTypes EnergyType { get { return energyType; } }	
	public int Ordinal { get { return ordinal; } }
	
	[SerializeField]
	GameObject genericMesh = null, typedMesh = null, speedBoosterMesh = null, specialMesh = null, shieldMesh = null;
	
	[SerializeField]
	protected GameObject trailObject = null;
	
	[SerializeField]
	private float trackingTime = 1.0f;
	
	[SerializeField]
	private Transform obstacleMeshXform = null;
			
	private int lane = 0;
	private EnergyTypes energyType = EnergyTypes.Generic;
	private int ordinal = 0;
	private Transform xform = null;

	protected Mesh trailMesh = null;
	/// <summary>
	/// Edges of the source trail mesh, computed once in Awake and reused by every extrusion in
	/// Spawn.
	/// </summary>
	private MeshExtrusion.Edge[] precomputedEdges = null;	
	
	[SerializeField]
	private AudioClip speedBoosterEffect = null;
	
	[SerializeField]
	private AudioClip collectEffect = null;
	
	[SerializeField]
	private AudioClip collisionEffect = null;
	
	[SerializeField]
	private AudioClip explosionEffect = null;
	
	[SerializeField]
	private ParticleSystem explosionFX = null;
	
	/// <summary>
	/// Two sources: one keeps the collect clip and is restarted on each collect, the other plays
	/// one-shot clips, which may overlap.
	/// </summary>
	private AudioSource collectAudioSource = null;
	private AudioSource _audioSource = null;
	
	public void Awake()
	{
		xform = transform;
		// trailMesh keeps the asset mesh as the extrusion source, while Spawn writes into
		// MeshFilter.mesh, which Unity hands out as a per-object copy.
		trailMesh = trailObject.GetComponent<MeshFilter>().sharedMesh;
		precomputedEdges = MeshExtrusion.BuildManifoldEdges(trailMesh);
		
		collectAudioSource = gameObject.AddComponent<AudioSource>();
		collectAudioSource.playOnAwake = false;
		// Lower priority numbers win when voices run short; 50 ranks above Unity's default of 128.
		collectAudioSource.priority = 50;	
		collectAudioSource.clip = collectEffect;
		
		_audioSource = gameObject.AddComponent<AudioSource>();
		_audioSource.playOnAwake = false;
		_audioSource.priority = 50;			
	}
	
	public void Start()
	{
	}
	
	public void OnDisable()
	{				
		if(collectAudioSource != null) collectAudioSource.Stop();
		if(_audioSource != null) _audioSource.Stop();
	}
	
	/// <summary>
	/// Returns false and changes nothing when the extruder gives no snapshot; otherwise sets up the
	/// entity and returns true.
	/// </summary>
	public bool Spawn(int lane, EnergyTypes type, int ordinal)
	{
		Matrix4x4[] matrices = null;
		// GetSnapshot fills matrices by ref; null means there is nothing to build the trail on.
		ExtruderController.SharedInstance.GetSnapshot(ref matrices);
		if(matrices != null)
		{
			Matrix4x4 worldToLocal = xform.worldToLocalMatrix;
			for(int i = 0; i < matrices.Length; i++)
			{
				// Multiplying by worldToLocal on the left maps each world-space matrix into this
				// entity's local space, the space of the child trail mesh.
				matrices[i] = worldToLocal * matrices[i];
			}
			MeshExtrusion.ExtrudeMesh(trailMesh, trailObject.GetComponent<MeshFilter>().mesh, matrices, precomputedEdges, false);
		
			int lastIndex = matrices.Length - 1;
			// The obstacle takes the position and rotation of the last matrix, the end of the
			// extruded trail.
			obstacleMeshXform.position = MathUtils.ExtractTranslationFromMatrix(ref matrices[lastIndex]);
			obstacleMeshXform.rotation = MathUtils.ExtractRotationFromMatrix(ref matrices[lastIndex]);
	
			this.lane = lane;
			this.energyType = type;
			this.ordinal = ordinal;
	
			GameConfig config = GameConfig.SharedInstance;
	
			// Everything is hidden first so a second Spawn call never leaves the previous type's
			// mesh showing.
			genericMesh.SetActive(false);
			typedMesh.SetActive(false);
			speedBoosterMesh.SetActive(false);
			specialMesh.SetActive(false);
			shieldMesh.SetActive(false);
			
			if(energyType == EnergyTypes.Generic) genericMesh.SetActive(true);
			else if(energyType == EnergyTypes.SpeedBooster) speedBoosterMesh.SetActive(true);
			else if(energyType == EnergyTypes.Special) specialMesh.SetActive(true);
			else if(energyType == EnergyTypes.Protection) shieldMesh.SetActive(true);
			else typedMesh.SetActive(true) ;
					
			trailObject.SetActive(true);

			// typedMesh gets a material even when another mesh is shown; GetEntityMaterial returns
			// obstacleGeneric for every type except TypeA and TypeB.
			typedMesh.renderer.sharedMaterial = config.GetEntityMaterial(energyType);
			trailObject.renderer.sharedMaterial = config.GetEntityTrailMaterial(energyType);
			
			// Started by name so DestroySelf can stop it with StopCoroutine(string).
			StartCoroutine("trackPlayerPosition");	
	
			return true;
		}
				
		return false;
	}
	
	/// <summary>
	/// Start and end of contact both go to ProcessCollision; when protection is off, the first call
	/// clears the meshes, so the second reports nothing.
	/// </summary>
	public void DidStartCollidingWithPlayer()
	{
		ProcessCollision();
	}
	
	public void DidEndCollidingWithPlayer()
	{
		ProcessCollision();
	}
	
	/// <summary>
	/// Only a bullet whose energy type equals this entity's destroys it; a null object, a missing
	/// BulletController or another type leaves the entity as it is.
	/// </summary>
	private void DidStartCollidingWithBullet(GameObject bulletGO)
	{
		if(bulletGO != null)
		{
			BulletController bullet = bulletGO.GetComponent<BulletController>();
			if(bullet != null)
			{
				EnergyTypes bulletType = bullet.EnergyType;
				if(bulletType == energyType)
				{
					StartCoroutine(DestroySelf());
				}
			}
		}
	}
	
	public void PlayCollectEffect()
	{	
		// Restarts the collect clip from its beginning if it is still playing.
		if(collectAudioSource.isPlaying) collectAudioSource.Stop();
		collectAudioSource.Play();
	}
	
	public void PlayCollisionEffect()
	{
		_audioSource.PlayOneShot(collisionEffect);
	}
	
	public void PlayExplosionEffect()
	{
		_audioSource.PlayOneShot(explosionEffect);
	}
	
	public void PlaySpeedBoosterEffect()
	{
		_audioSource.PlayOneShot(speedBoosterEffect);
	}
	
	/// <summary>
	/// Checks once per trackingTime seconds rather than every frame. Viewport z is the distance in
	/// front of the camera, so z &lt;= -10 means at least 10 units behind it; the despawn is then
	/// published once and the loop ends.
	/// </summary>
	private IEnumerator trackPlayerPosition()
	{			
		bool stop = false;
		while(!stop)
		{				
			yield return new WaitForSeconds(trackingTime);
			
			Vector3 viewPos = Camera.main.WorldToViewportPoint(obstacleMeshXform.position);
			
			if(viewPos.z <= -10.0f)
			{
				NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, EntityDespawnedNotification));
				stop = true;
			}
		}		
	}
			
	private void ClearMeshes()
	{
		typedMesh.SetActive(false);
		genericMesh.SetActive(false);
		speedBoosterMesh.SetActive(false);
		specialMesh.SetActive(false);
		shieldMesh.SetActive(false);
	}
	
	/// <summary>
	/// Protection wins: under it the hit is only reported and the mesh stays, so later contacts
	/// report again. Otherwise a hit counts only while a mesh is shown, and clearing them marks the
	/// entity as taken.
	/// </summary>
	private void ProcessCollision()
	{						
		if(GameplayController.SharedInstance.ProtectionIsActive)
		{
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, EntityDidCollideUnderProtectionNotification));
		}
		else if(typedMesh.activeSelf || genericMesh.activeSelf || speedBoosterMesh.activeSelf || specialMesh.activeSelf || shieldMesh.activeSelf)
		{
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, EntityDidCollideWithPlayerNotification));			
			ClearMeshes();
		}
	}
	
	/// <summary>
	/// Stopping the tracking coroutine keeps it from publishing a second despawn; the despawn here
	/// follows 1.5 seconds after the explosion starts.
	/// </summary>
	private IEnumerator DestroySelf()
	{
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, EntityDidCollideWithBulletNotification));
		
		StopCoroutine("trackPlayerPosition");
		
		ClearMeshes();
		trailObject.SetActive(false);
		
		// GetColorForType returns white for Generic and Protection, so those explode white.
		Color color = GameConfig.SharedInstance.GetColorForType(energyType);
		explosionFX.startColor = color;
		explosionFX.Play();

		yield return new WaitForSeconds(1.5f);
		
		explosionFX.Stop();
		explosionFX.Clear();

		NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, EntityDespawnedNotification));

		yield break;
	}
}
