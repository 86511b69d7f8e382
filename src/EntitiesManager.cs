/*
 * Spawns pooled entities into lanes along the trail during flying gameplay, driven by
 * notifications. Gameplay start schedules BeginSpawning after a delay. Each trail section the
 * extruder adds triggers one spawn attempt at that section's alpha. Entity despawn notifications
 * return entities to the pool and free their lanes, and gameplay or phase end stops spawning. Each
 * attempt picks a random lane and tries a speed booster, a special obstacle, a protection obstacle
 * and then an ordinary obstacle, stopping at the first that spawns; LaneStatus records what each
 * lane holds.
 */
using UnityEngine;
using System.Collections.Generic;

using PathologicalGames;

/// <summary>
/// Per-lane occupancy. locked and alpha describe the ordinary obstacle last placed, while each of
/// the other three flags marks a pending entity of its own kind.
/// </summary>
[System.Serializable]
public class LaneStatus
{
	public bool locked;
	public bool speedBooster;
	public bool specialObstacle;
	public bool protectionObstacle;
	public float alpha;
	
	public LaneStatus()
	{
		this.locked = false;
		this.speedBooster = false;
		this.specialObstacle = false;
		this.protectionObstacle = false;
		this.alpha = 0.0f;
	}
	
	/// <summary>
	/// SpeedBooster, Special and Protection each set only their own flag and leave alpha unchanged.
	/// Every other type locks the lane and records the spline alpha it was placed at.
	/// </summary>
	public void Lock (EntityController.EnergyTypes energyType, float alpha)
	{
		if (energyType == EntityController.EnergyTypes.SpeedBooster)
		{
			this.speedBooster = true;
		}
		else if (energyType == EntityController.EnergyTypes.Special)
		{
			this.specialObstacle = true;
		}
		else if (energyType == EntityController.EnergyTypes.Protection)
		{
			this.protectionObstacle = true;
		}
		else
		{
			this.locked = true;
			this.alpha = alpha;
		}
	}
	
	public void Unlock (EntityController.EnergyTypes energyType)
	{
		if (energyType == EntityController.EnergyTypes.SpeedBooster)
		{
			this.speedBooster = false;
		}
		else if (energyType == EntityController.EnergyTypes.Special)
		{
			this.specialObstacle = false;
		}
		else if (energyType == EntityController.EnergyTypes.Protection)
		{
			this.protectionObstacle = false;
		}
		else
		{
			this.locked = false;
			this.alpha = 0.0f;
		}
	}
	
	/// <summary>
	/// Ignores locked: a lane holding only an ordinary obstacle still counts as free, and callers
	/// check locked and alpha separately.
	/// </summary>
	public bool IsFree ()
	{
		return !this.specialObstacle && !this.speedBooster && !this.protectionObstacle;
	}
}


public class EntitiesManager : MonoBehaviour
{
	public static readonly string DidBeganSpawningEntitiesNotification = "DidBeganSpawningEntities";
	public static readonly string DidEndedSpawningEntitiesNotification = "DidEndedSpawningEntities";
	public static readonly string DidSpawnCubeNotification = "DidSpawnCube";
	
	[SerializeField]
	private float beginDelay = 1.0f;
	
	[SerializeField]
	private LaneStatus[] lanesStatus;
	
	/// <summary>
	/// Counts trail sections still to skip before the next spawn attempt; spawnMaxDelay bounds it
	/// and shrinks after each phase.
	/// </summary>
	private int spawnSectionDelay;
	[SerializeField]
	private int spawnMaxDelay = 6;
	
	private int obstacleSpawnDelay;
	[SerializeField]
	private int obstaclesSpawnMaxDelay = 10;
	
	[SerializeField]
	private int specialObstacleMaxCount = 1;
	
	[SerializeField]
	private int protectionSpawnMaxDelay = 15;
	/// <summary>
	/// Grows by one at each gameplay start, capped at protectionSpawnMaxDelay, and sets how many
	/// qualifying attempts a protection obstacle must wait.
	/// </summary>
	private int protectionActualMaxDelay = 2;
	
	private bool canSpawn;
	private bool canSpawnObstacles = true;
	private bool canSpawnSpeedboosters = true;
	private bool canSpanwSpecialObstacles = true;
	private bool canSpawnProtectionObstacles = true;
	
	/// <summary>
	/// The two flags allow one booster and one protection obstacle alive at a time;
	/// specialObstaclesCount is capped by specialObstacleMaxCount.
	/// </summary>
	private bool speedBoosterSpawned;
	private bool protectionSpawned;
	private int specialObstaclesCount;
	private int protectionSpawnDelay;

	public void Awake ()
	{
		this.canSpawn = false;
		this.SubscribeToNotifications();
	}
	
	public void Start ()
	{
		SpawnPool pool = PoolManager.Pools["entities"];
		

		if (pool != null)
		{
			// One lane per prefab in the entities pool; GetEntity finds each lane's prefab by a
			// name built from its index.
			int count = pool.prefabs.Count;
			this.lanesStatus = new LaneStatus[count];
			for (int i = 0; i < count; i ++)
			{
				this.lanesStatus[i] = new LaneStatus();
			}
		}
		
		this.protectionActualMaxDelay = 2;
	}
	
	void SubscribeToNotifications ()
	{
		NotificationCenter notifCenter = NotificationCenter.DefaultCenter;
		
		notifCenter.AddSubscriber(
			GamePhaseFlyingController.FlyingPhaseDidEndedNotification, this, "FlyingPhaseDidEndedEvent");
		notifCenter.AddSubscriber(
			GamePhaseFlyingController.FlyingGameplayWillBeginNotification, this, "FlyingGameplayWillBeginEvent");
		notifCenter.AddSubscriber(
			GamePhaseFlyingController.FlyingGameplayWillEndNotification, this, "FlyingGameplayWillEndEvent");
		notifCenter.AddSubscriber(
			ExtruderController.ExtruderWillAddSectionNotification, this, "ExtruderWillAddSectionEvent");
		notifCenter.AddSubscriber(
			EntityController.EntityDespawnedNotification, this, "EntityDespawnedEvent");
		
		notifCenter.AddSubscriber(
			GamePhaseFlyingController.SpawningFlagChangedNotification, this, "SpecialSpawningFlagChanged");
	}
	
	/// <summary>
	/// When the publisher is set, takes its delay and kind flags. Then resets the per-round
	/// counters and schedules BeginSpawning.
	/// </summary>
	void FlyingGameplayWillBeginEvent (Notification notification)
	{
		GamePhaseFlyingController controller = (GamePhaseFlyingController)notification.Publisher;
		
		float delay = this.beginDelay;
		if (controller)
		{
			delay = controller.SpawnEntitiesDelay;

			this.canSpawnObstacles = controller.CanSpawnObstacles;
			this.canSpawnSpeedboosters = controller.CanSpawnSpeedbosters;
			this.canSpanwSpecialObstacles = controller.CanSpawnSpecialObstacles;
			this.canSpawnProtectionObstacles = controller.CanSpawnProtectionObstacles;
		}
		
		this.spawnSectionDelay = 0;
		this.obstacleSpawnDelay = 0;
		this.specialObstaclesCount = 0;
		// This round's protection countdown uses the current maximum before it grows, so with the
		// defaults rounds get 2, 3, 4 and so on up to 15.
		this.protectionSpawnDelay = Mathf.Max(1, this.protectionActualMaxDelay);
		
		this.protectionActualMaxDelay ++;
		
		if (this.protectionActualMaxDelay > this.protectionSpawnMaxDelay)
		{
			this.protectionActualMaxDelay = this.protectionSpawnMaxDelay;
		}
		
		Debug.Log (">>> protectionSpawnDelay = " + this.protectionSpawnDelay + " - protectionActualMaxDelay = " + this.protectionActualMaxDelay);
		this.Invoke("BeginSpawning", delay);
	}
	
	void FlyingGameplayWillEndEvent (Notification notification)
	{
		// ya no vamos a spawnear más cubos
		this.EndSpawning(false);
	}
	
	/// <summary>
	/// Ends spawning with cleanup, then makes later phases denser: spawnMaxDelay drops by one down
	/// to 0, and obstaclesSpawnMaxDelay drops by one down to 2.
	/// </summary>
	void FlyingPhaseDidEndedEvent (Notification notification)
	{
		this.EndSpawning(true);

		this.spawnMaxDelay --;
		if (this.spawnMaxDelay < 0)
		{
			this.spawnMaxDelay = 0;
		}
		this.spawnSectionDelay = 0;
		
		this.obstaclesSpawnMaxDelay --;
		// At the floor of 2, Random.Range(1, 2) always returns 1, so every second ordinary
		// obstacle becomes Generic.
		if (this.obstaclesSpawnMaxDelay < 2)
		{
			this.obstaclesSpawnMaxDelay = 2;
		}
		this.obstacleSpawnDelay = 0;
	}
	

	void ExtruderWillAddSectionEvent (ExtruderControllerNotification notification)
	{
		TrailSection section = notification.Section;
		this.SpawnEntity(section.alpha, section.point);
	}

	public void EntityDespawnedEvent (Notification notification)
	{
		// The publishing entity is returned to the pool here, and its Ordinal names the lane to
		// unlock.
		EntityController entityController = (EntityController)notification.Publisher;
		if (entityController != null)
		{
			SpawnPool pool = PoolManager.Pools["entities"];
			if (pool != null)
			{
				EntityController.EnergyTypes energyType = entityController.EnergyType;
				pool.Despawn(entityController.gameObject.transform);
				int laneIndex = entityController.Ordinal;
				
				if (laneIndex >= 0 && laneIndex < this.lanesStatus.Length)
				{
					// The booster and protection flags clear only when the lane holds that kind
					// and the despawned entity is of that kind, so an ordinary obstacle leaving
					// the lane keeps them.
					if (this.lanesStatus[laneIndex].speedBooster && this.speedBoosterSpawned && energyType == EntityController.EnergyTypes.SpeedBooster)
					{
						this.speedBoosterSpawned = false;
					}
					else if (this.lanesStatus[laneIndex].protectionObstacle && this.protectionSpawned && energyType == EntityController.EnergyTypes.Protection)
					{
						this.protectionSpawned = false;
					}
					
					if (this.lanesStatus[laneIndex].specialObstacle && energyType == EntityController.EnergyTypes.Special)
					{
						this.specialObstaclesCount --;
						if (this.specialObstaclesCount < 0)
						{
							this.specialObstaclesCount = 0;
						}
					}
					
					this.lanesStatus[laneIndex].Unlock(energyType);
				}
				
				// Once spawning has stopped, the despawn that leaves the pool with no spawned
				// instances publishes DidEndedSpawningEntities.
				if (!this.canSpawn)
				{
					List<Transform> spawned = new List<Transform>(pool);
					if (spawned != null && spawned.Count == 0)
					{
						NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, DidEndedSpawningEntitiesNotification));
					}
				}
			}
		}
	}
	
	
	void BeginSpawning()
	{
		// Publishes DidBeganSpawningEntities only on the change from stopped to spawning, so a
		// repeated call does nothing.
		if (!this.canSpawn)
		{
			this.canSpawn = true;
			NotificationCenter.DefaultCenter.PublishNotification(new Notification(this, DidBeganSpawningEntitiesNotification));
		}
	}
	
	void EndSpawning (bool cleanup)
	{
		// Does nothing if spawning already stopped, so an EndSpawning(true) that follows an
		// EndSpawning(false) despawns nothing.
		if (this.canSpawn)
		{
			this.canSpawn = false;
			
			if (cleanup)
			{
				SpawnPool pool = PoolManager.Pools["entities"];
				if (pool != null)
				{
					// Iterates over a copy of the spawned instances, since each Despawn changes
					// the pool's own collection.
					List<Transform> spawned = new List<Transform>(pool);
					foreach (Transform t in spawned)
					{
						pool.Despawn(t);
					}
				}
			}
			// despawn de todos los cubos
		}
	}
	

	void SpawnEntity (float alpha, Vector3 point)
	{
		if (!this.canSpawn)
		{
			return;
		}
		
		// Section gate. With spawnMaxDelay at 6, the counter resets to a value from 0 to 5 after
		// each spawn, and that many sections are skipped before the next attempt. Once
		// spawnMaxDelay reaches 0, every section is tried.
		if (this.spawnMaxDelay > 0)
		{
			this.spawnSectionDelay --;
			if (this.spawnSectionDelay >= 0)
			{
				return;
			}
			
			this.spawnSectionDelay = Random.Range(0, this.spawnMaxDelay);
		}
		
		int count = this.lanesStatus.Length;
		// With no lanes, Random.Range(0, 0) returns 0, which fails the bound check, so nothing
		// spawns.
		int index = Random.Range(0, count);
		if (index >=0 && index < count)
		{
			bool spawnedBooster = false;
			bool spawnedSpecial = false;
			bool spawnedProtection = false;
			
			// Kinds are tried by priority, and only an ordinary obstacle publishes DidSpawnCube.
			spawnedBooster = this.SpawnSpeedBooster(index, alpha, point);
			
			if (!spawnedBooster)
			{
				spawnedSpecial = this.SpawnSpecialObstacle(index, alpha, point);
			}
			
			if (!spawnedBooster && !spawnedSpecial)
			{
				spawnedProtection = this.SpawnProtectionObstacle(index, alpha, point);
			}
			
			if (!spawnedBooster && !spawnedSpecial && !spawnedProtection)
			{
				if (this.SpawnObstacleWithIndex(index, alpha, point))
				{
					NotificationCenter.DefaultCenter.PublishNotification(
						new Notification(this, DidSpawnCubeNotification));
				}
			}
		}
	}
	
	bool SpawnSpeedBooster (int index, float alpha, Vector3 point)
	{
		if (!this.canSpawnSpeedboosters)
		{
			return false;
		}
		
		SpeedController speedController = GameplayController.SharedInstance.SpeedController;
		// Needs the speed controller's permission, no booster already alive, and a lane free of
		// the three special kinds.
		if (speedController != null && speedController.CanSpawnBooster() && !this.speedBoosterSpawned && this.lanesStatus[index].IsFree())
		{
			float delta = alpha - this.lanesStatus[index].alpha;
			bool can = true;
			// Behind an ordinary obstacle, the new entity must sit at least 0.002 alpha further
			// on: an obstacle at 0.500 blocks 0.501 but allows 0.502.
			if (this.lanesStatus[index].locked)
			{
				can = delta >= 0.002f;
			}
			
			if (can)
			{
				Transform xform = this.GetEntity(index);
				if (xform != null)
				{
					EntityController entityController = xform.gameObject.GetComponent<EntityController>();
					if (entityController != null)
					{
						entityController.Spawn(index, EntityController.EnergyTypes.SpeedBooster, index);
						this.lanesStatus[index].Lock(EntityController.EnergyTypes.SpeedBooster, alpha);
						this.speedBoosterSpawned = true;
						
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	bool SpawnSpecialObstacle (int index, float alpha, Vector3 point)
	{
		if (!this.canSpanwSpecialObstacles)
		{
			return false;
		}
		
		if (this.specialObstaclesCount >= this.specialObstacleMaxCount)
		{
			return false;
		}
		
		int random = Random.Range(0, 100);
		// Odd values win, 50 of the 100 possible, so a special obstacle is tried about half the
		// time.
		bool shouldSpawn = (random & 0x01) == 0x01;

		if (shouldSpawn && this.lanesStatus[index].IsFree())
		{
			float delta = alpha - this.lanesStatus[index].alpha;
			bool can = true;
			if (this.lanesStatus[index].locked)
			{
				can = delta >= 0.002f;
			}
			
			if (can)
			{
				Transform xform = this.GetEntity(index);
				if (xform != null)
				{
					EntityController entityController = xform.gameObject.GetComponent<EntityController>();
					if (entityController != null)
					{
						entityController.Spawn(index, EntityController.EnergyTypes.Special, index);
						this.lanesStatus[index].Lock(EntityController.EnergyTypes.Special, alpha);
						this.specialObstaclesCount ++;
						
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	bool SpawnProtectionObstacle (int index, float alpha, Vector3 point)
	{
		if (!this.canSpawnProtectionObstacles)
		{
			return false;
		}
		
		// At most one protection obstacle alive, and none while protection is already active.
		if (this.protectionSpawned || GameplayController.SharedInstance.ProtectionIsActive)
		{
			return false;
		}
		
		int random = Random.Range(0, 100);
		bool shouldSpawn = (random & 0x01) == 0x01;
		
		if (shouldSpawn && this.lanesStatus[index].IsFree())
		{
			float delta = alpha - this.lanesStatus[index].alpha;
			bool can = true;
			if (this.lanesStatus[index].locked)
			{
				can = delta >= 0.002f;
			}
			
			if (can)
			{
				Debug.Log (">>> protectionSpawnDelay = " + this.protectionSpawnDelay);
				// The countdown advances only on attempts that passed the coin flip and lane
				// checks. With a delay of 2, the first two such attempts decrement it to 1 and 0
				// and fail; the third reaches -1, spawns and resets the countdown.
				this.protectionSpawnDelay -= 1;
				if (this.protectionSpawnDelay >= 0)
				{
					return false;
				}
				
				this.protectionSpawnDelay = Mathf.Max (1,this.protectionActualMaxDelay);
				Debug.Log ("-----> can spawn protection!");
				
				Transform xform = this.GetEntity(index);
				if (xform != null)
				{
					EntityController entityController = xform.gameObject.GetComponent<EntityController>();
					if (entityController != null)
					{
						entityController.Spawn(index, EntityController.EnergyTypes.Protection, index);
						this.lanesStatus[index].Lock(EntityController.EnergyTypes.Protection, alpha);
						this.protectionSpawned = true;
						
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	bool SpawnObstacleWithIndex (int index, float alpha, Vector3 point)
	{
		// Needs a lane with no ordinary obstacle and no protection obstacle; a booster or special
		// obstacle in the lane does not block it.
		if (!this.lanesStatus[index].locked && !this.lanesStatus[index].protectionObstacle)
		{
			Transform t = this.GetEntity(index);
			
			if (t != null)
			{
				EntityController controller = t.gameObject.GetComponent<EntityController>();
				
				if (controller != null)
				{
					int random = Random.Range(0, 100);
					// Odd values give TypeA and even values give TypeB, an even split.
					EntityController.EnergyTypes energyType = (random & 0x01) != 0 ? EntityController.EnergyTypes.TypeA : EntityController.EnergyTypes.TypeB;
					
					if (this.canSpawnObstacles)
					{
						// When obstacles are allowed, Generic replaces the random type whenever
						// the countdown drops below zero. Since the countdown starts each round at
						// 0, the first ordinary obstacle of a round is Generic.
						this.obstacleSpawnDelay --;
						if (this.obstacleSpawnDelay < 0)
						{
							energyType = EntityController.EnergyTypes.Generic;
							this.obstacleSpawnDelay = Random.Range(1, this.obstaclesSpawnMaxDelay);
						}
					}
					
					controller.Spawn(index, energyType, index);
					this.lanesStatus[index].Lock(energyType, alpha);
					return true;
				}
			}
		}
		
		return false;
	}
	
	Transform GetEntity (int index)
	{
		// Lane 3 maps to the prefab key entity03.
		string key = string.Format("entity{0:D2}", index);
		
		SpawnPool pool = PoolManager.Pools["entities"];
		if (pool != null)
		{
			Transform prefab = pool.prefabs[key];
			if (prefab != null)
			{
				return pool.Spawn(prefab);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Refreshes the four kind flags during a round without touching counters or the spawn
	/// schedule.
	/// </summary>
	void SpecialSpawningFlagChanged (Notification notification)
	{
		GamePhaseFlyingController controller = (GamePhaseFlyingController)notification.Publisher;
		
		if (controller)
		{
			this.canSpawnObstacles = controller.CanSpawnObstacles;
			this.canSpawnSpeedboosters = controller.CanSpawnSpeedbosters;
			this.canSpanwSpecialObstacles = controller.CanSpawnSpecialObstacles;
			this.canSpawnProtectionObstacles = controller.CanSpawnProtectionObstacles;
		}
	}
}
