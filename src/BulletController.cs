/*
 * Moves one pooled shot along the current path spline and returns it to its pool once it has
 * advanced a set spline fraction, reached the spline's end or hit an entity. A spawner calls
 * SetupType, SetupSplineData and StartFollow in that order. StartFollow stores the starting alpha
 * that Update measures from and the pool that DestroySelf despawns into.
 */
using UnityEngine;
using System.Collections;

using PathologicalGames;

public class BulletController : MonoBehaviour
{
	private EntityController.EnergyTypes energyType;
	
	[SerializeField]
	private GameObject blueMesh;
	[SerializeField]
	private GameObject redMesh;
	
	private Transform xform;
	private MegaShapeFollow followController;
	private PathController pathController;
	private float initialAlpha;
	
	[SerializeField]
	private float despawnAlphaThreshold = 0.015f;
	
	private SpawnPool parentPool;
	
	public EntityController.EnergyTypes EnergyType
	{
		get
		{
			return this.energyType;
		}
	}
	
	public void Awake ()
	{
		this.xform = this.transform;
		this.followController = this.GetComponent<MegaShapeFollow>();
	}

	// Update is called once per frame
	public void Update ()
	{
		float delta = this.followController.Alpha - this.initialAlpha;
	
		// Progress is measured in spline alpha from the spawn point, not in world distance; a shot
		// clamped at the spline's end goes too.
		if (delta > this.despawnAlphaThreshold || this.followController.Alpha >= 1.0f)
		{
			this.StartCoroutine("DestroySelf");
		}
	}
	
	public void SetupType(EntityController.EnergyTypes energyType)
	{
		this.energyType = energyType;
	
		// Exactly one mesh shows: TypeA gets the blue one and every other type gets the red one.
		this.blueMesh.SetActive(this.energyType == EntityController.EnergyTypes.TypeA);
		this.redMesh.SetActive(this.energyType != EntityController.EnergyTypes.TypeA);
	}
	
	public void SetupSplineData ()
	{
		// The PathController is found by tag once and then cached on the pooled bullet; only the
		// first follow target gets the current spline.
		if (this.pathController == null)
		{
			GameObject pathControllerGO = GameObject.FindGameObjectWithTag("PathController");
			if (pathControllerGO != null)
			{
				this.pathController = pathControllerGO.GetComponent<PathController>();
			}
		}
		
		if (this.pathController!= null && this.followController != null && this.followController.Targets[0] != null)
		{
			this.followController.Targets[0].shape = this.pathController.CurrentSpline;
		}
	}
	
	public void StartFollow (float speed, float alpha, float rotateZ, SpawnPool parentPool)
	{
		if (this.followController != null)
		{
			this.followController.enabled = true;
			this.followController.Alpha = alpha;
			this.followController.rotate.z = rotateZ;
			this.followController.speed = speed;
			
			// Clamp keeps the shot at the spline end instead of wrapping, which the Alpha >= 1
			// check in Update pairs with.
			this.followController.loopmode = MegaRepeatMode.Clamp;
		}
		
		this.initialAlpha = alpha;
		this.parentPool = parentPool;
	}
	
	IEnumerator DestroySelf()
	{
		// The despawn waits for the end of the frame; with no pool set, the bullet is not
		// despawned here.
		yield return new WaitForEndOfFrame();
		if (this.parentPool != null)
		{
			this.parentPool.Despawn(this.transform);
		}
	}
	
	void DidStartCollidingWithBullet()
	{
		// Sent by EntityCollisionDelegate on a hit; stopping first leaves one pending despawn.
		this.StopCoroutine("DestroySelf");
		this.StartCoroutine("DestroySelf");
	}
}
