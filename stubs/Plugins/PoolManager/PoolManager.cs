// Stand-in for PathologicalGames' PoolManager: PoolManager.Pools (every SpawnPool by name), the
// SpawnPool component and PrefabPool. Spawn reuses a despawned instance of the prefab or
// instantiates a new one, places it under the pool's object at the given position and rotation,
// activates it and broadcasts "OnSpawned" to it and its children; Despawn broadcasts "OnDespawned",
// puts the instance back under the pool's object and deactivates it. With dontReparent, instances
// stay where they are (a new one at the scene's root).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        /// <summary>Every live SpawnPool, by its poolName.</summary>
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict : Dictionary<string, SpawnPool> { }

    /// <summary>The instances of one prefab and the pool's options for it.</summary>
    public class PrefabPool
    {
        public Transform prefab;
        /// <summary>Instances made (inactive) when the pool is created.</summary>
        public int preloadAmount = 1;
        public bool limitInstances;
        // With limitInstances, Spawn gives null once this many instances are spawned.
        internal int limitAmount = 100;
        /// <summary>Kept as set; despawned instances are never destroyed by this stand-in.</summary>
        public bool cullDespawned;

        internal SpawnPool spawnPool;
        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool() { }
        public PrefabPool(Transform prefab) { this.prefab = prefab; }

        internal Transform Spawn(Vector3 position, Quaternion rotation)
        {
            despawned.RemoveAll(t => t == null);
            spawned.RemoveAll(t => t == null);
            Transform inst;
            if (despawned.Count > 0)
            {
                inst = despawned[0];
                despawned.RemoveAt(0);
            }
            else
            {
                if (limitInstances && spawned.Count >= limitAmount) return null;
                inst = Make();
            }
            spawned.Add(inst);
            if (!spawnPool.dontReparent) inst.SetParent(spawnPool.transform, false);
            inst.position = position;
            inst.rotation = rotation;
            inst.gameObject.SetActive(true);
            inst.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        internal void Despawn(Transform inst)
        {
            spawned.Remove(inst);
            if (despawned.Contains(inst)) return;
            inst.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            if (!spawnPool.dontReparent) inst.SetParent(spawnPool.transform, false);
            inst.gameObject.SetActive(false);
            despawned.Add(inst);
        }

        internal void Preload()
        {
            for (int i = despawned.Count + spawned.Count; i < preloadAmount; i++)
            {
                Transform inst = Make();
                if (!spawnPool.dontReparent) inst.SetParent(spawnPool.transform, false);
                inst.gameObject.SetActive(false);
                despawned.Add(inst);
            }
        }

        Transform Make()
        {
            Transform inst = Object.Instantiate(prefab);
            inst.name = prefab.name;
            return inst;
        }
    }

    /// <summary>A pool of instances, registered in PoolManager.Pools under poolName (the object's name when empty).</summary>
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        /// <summary>Instances are not put under the pool's object (they keep their own parent).</summary>
        public bool dontReparent;
        /// <summary>Prefab pools set in the inspector; they are created in Awake.</summary>
        public List<PrefabPool> perPrefabPoolOptions = new List<PrefabPool>();

        readonly List<PrefabPool> prefabPools = new List<PrefabPool>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            PoolManager.Pools[poolName] = this;
            foreach (PrefabPool p in perPrefabPoolOptions)
                if (p != null && p.prefab != null) CreatePrefabPool(p);
        }

        void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName, out registered) && ReferenceEquals(registered, this))
                PoolManager.Pools.Remove(poolName);
        }

        /// <summary>Adds a prefab's pool (ignored if that prefab already has one) and preloads it.</summary>
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (Find(prefabPool.prefab) != null) return;
            prefabPool.spawnPool = this;
            prefabPools.Add(prefabPool);
            prefabPool.Preload();
        }

        /// <summary>Spawns the prefab of that name, at the origin with no rotation; null if the pool has no such prefab.</summary>
        public Transform Spawn(string prefabName)
        {
            PrefabPool p = prefabPools.Find(x => x.prefab != null && x.prefab.name == prefabName);
            if (p == null)
            {
                Debug.LogError("SpawnPool " + poolName + ": no prefab named '" + prefabName + "'");
                return null;
            }
            return p.Spawn(Vector3.zero, Quaternion.identity);
        }

        /// <summary>Spawns that prefab; a prefab new to the pool gets a pool of its own first.</summary>
        public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
        {
            PrefabPool p = Find(prefab);
            if (p == null)
            {
                p = new PrefabPool(prefab) { preloadAmount = 0 };
                CreatePrefabPool(p);
            }
            return p.Spawn(position, rotation);
        }

        public void Despawn(Transform instance)
        {
            if (instance == null) return;
            foreach (PrefabPool p in prefabPools)
                if (p.spawned.Contains(instance) || p.despawned.Contains(instance)) { p.Despawn(instance); return; }
            Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool; it is deactivated");
            instance.gameObject.SetActive(false);
        }

        PrefabPool Find(Transform prefab)
        {
            return prefabPools.Find(x => x.prefab == prefab);
        }
    }
}
