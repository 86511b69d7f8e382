// Stand-in for PathologicalGames' PoolManager: named pools of reusable prefab instances.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	/// <summary>The live pools by name; a missing name gives null.</summary>
	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();
		public SpawnPool this[string poolName]
		{
			get { SpawnPool p; return pools.TryGetValue(poolName, out p) && p != null ? p : null; }
		}
		internal void Add(SpawnPool pool) { pools[pool.poolName] = pool; }
		internal void Remove(SpawnPool pool)
		{
			SpawnPool p;
			if (pools.TryGetValue(pool.poolName, out p) && p == (object)pool) pools.Remove(pool.poolName);
		}
	}

	/// <summary>A pool's prefabs by name (the prefab object's name); a missing name gives null.</summary>
	public class PrefabsDict
	{
		readonly SpawnPool pool;
		internal PrefabsDict(SpawnPool pool) { this.pool = pool; }
		public int Count { get { return pool.prefabList.Count; } }
		public Transform this[string prefabName]
		{
			get
			{
				foreach (Transform t in pool.prefabList) if (t != null && t.name == prefabName) return t;
				return null;
			}
		}
	}

	/// <summary>Put on a scene object with its prefabs in prefabList; registers in PoolManager.Pools
	/// under poolName (default the object's name) on Awake. Enumerating gives the spawned instances.</summary>
	public class SpawnPool : MonoBehaviour, IEnumerable<Transform>
	{
		public string poolName = "";
		public List<Transform> prefabList = new List<Transform>();

		readonly List<Transform> spawned = new List<Transform>();
		readonly List<Transform> despawned = new List<Transform>();
		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
		PrefabsDict prefabsDict;

		public PrefabsDict prefabs { get { return prefabsDict ?? (prefabsDict = new PrefabsDict(this)); } }

		public void Awake()
		{
			if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("(Clone)", "");
			PoolManager.Pools.Add(this);
		}

		public void OnDestroy() { PoolManager.Pools.Remove(this); }

		/// <summary>A despawned instance of prefab, or a new one made as a child of the pool; active.</summary>
		public Transform Spawn(Transform prefab)
		{
			despawned.RemoveAll(t => t == null);
			Transform inst = despawned.Find(t => prefabOf[t] == (object)prefab);
			if (inst != null) despawned.Remove(inst);
			else
			{
				GameObject go = (GameObject)Object.Instantiate(prefab.gameObject);
				inst = go.transform;
				inst.parent = transform;
				prefabOf[inst] = prefab;
			}
			spawned.Add(inst);
			inst.gameObject.SetActive(true);
			return inst;
		}

		/// <summary>Deactivates a spawned instance and keeps it for reuse.</summary>
		public void Despawn(Transform instance)
		{
			if (!spawned.Remove(instance))
			{
				if (!despawned.Contains(instance)) Debug.LogWarning("SpawnPool " + poolName + ": " + instance + " is not an instance of this pool");
				return;
			}
			despawned.Add(instance);
			instance.gameObject.SetActive(false);
		}

		public IEnumerator<Transform> GetEnumerator()
		{
			spawned.RemoveAll(t => t == null);
			return new List<Transform>(spawned).GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
