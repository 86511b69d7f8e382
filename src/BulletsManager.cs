/*
 * Fires player shots. Each shot takes a bullet from the "bullets" pool, sets it up over two frames
 * and then starts it along the spline from the player's current alpha and roll. Both shoot methods
 * do nothing while the player's CanShoot is false. A finished shot plays a sound and publishes
 * PlayerHaShotBulletNotification with the bullet as publisher.
 */
using UnityEngine;
using System.Collections;

using PathologicalGames;

public class BulletsManager : MonoBehaviour
{
	public static readonly string PlayerHaShotBulletNotification = "PlayerHaShotBullet";
	
	[SerializeField]
	private AudioClip shootAudioClip;
	
	private PlayerController playerController;
	private MegaShapeFollow playerShapeFollow;
	
	private SpawnPool bulletsPool;
	private Transform prefabBullet;
	
	private AudioSource shootAudioSource;
	
	public void Start ()
	{
		GameObject playerGO = GameObject.FindGameObjectWithTag("Player");
		
		if (playerGO != null)
		{
			this.playerController = playerGO.GetComponent<PlayerController>();
			this.playerShapeFollow = playerGO.GetComponent<MegaShapeFollow>();
		}
		
		this.bulletsPool = PoolManager.Pools["bullets"];
		this.prefabBullet = this.bulletsPool.prefabs["Bullet"];
		
		this.shootAudioSource = this.GetComponent<AudioSource>();
	}
	
	public void ShootBlueBullet()
	{
		if (this.playerController.CanShoot)
		{
			this.StartCoroutine(this.InternalShootBullet(EntityController.EnergyTypes.TypeA));
		}
	}
	
	public void ShootRedBullet()
	{
		if (this.playerController.CanShoot)
		{
			this.StartCoroutine(this.InternalShootBullet(EntityController.EnergyTypes.TypeB));
		}
	}
	
	IEnumerator InternalShootBullet(EntityController.EnergyTypes energyType)
	{
		Transform bulletXform = this.bulletsPool.Spawn(this.prefabBullet);
		// Type and spline setup run one frame after the spawn, and following begins one frame
		// after that.
		yield return null;
		BulletController bulletController = bulletXform.GetComponent<BulletController>();
		bulletController.SetupType (energyType);
		bulletController.SetupSplineData();
		yield return null;
		
		// Shots travel at 2.5 times the player's spline speed, so a player speed of 4 gives 10.
		float bulletSpeed = this.playerShapeFollow.speed * 2.5f;
		bulletController.StartFollow(bulletSpeed, this.playerShapeFollow.Alpha, this.playerShapeFollow.rotate.z, this.bulletsPool);
		
		this.shootAudioSource.PlayOneShot(this.shootAudioClip);
		
		NotificationCenter.DefaultCenter.PublishNotification(new Notification(bulletController, PlayerHaShotBulletNotification));
	}
}
