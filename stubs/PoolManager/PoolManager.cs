// Stand-in for Path-o-logical Games' PoolManager (package not available here): pools placed in the scene spawn and reuse instances of their prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public List<Transform> prefabs = new List<Transform>();
        private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);
        private readonly List<Transform> despawned = new List<Transform>();

        private void Awake()
        {
            // An empty poolName registers under the empty key here; PoolManager's own pool falls
            // back to its GameObject's name.
            PoolManager.Pools[poolName] = this;
        }

        private void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName, out registered) && ReferenceEquals(registered, this))
            {
                PoolManager.Pools.Remove(poolName);
            }
        }

        public Transform Spawn(string pPrefabName)
        {
            Transform prefab = prefabs.Find(pPrefab => pPrefab != null && pPrefab.name == pPrefabName);
            if (prefab == null)
            {
                Debug.LogError("SpawnPool " + poolName + ": no prefab named " + pPrefabName);
                return null;
            }
            despawned.RemoveAll(pInstance => pInstance == null);
            Transform instance = despawned.Find(pInstance => prefabOf[pInstance] == prefab);
            if (instance != null)
            {
                despawned.Remove(instance);
            }
            else
            {
                instance = Instantiate(prefab, transform);
                prefabOf[instance] = prefab;
            }
            // Only the position is reset; PoolManager's Spawn by name also sets the rotation to
            // identity.
            instance.position = Vector3.zero;
            instance.gameObject.SetActive(true);
            instance.gameObject.BroadcastMessage("OnSpawned");
            return instance;
        }

        public void Despawn(Transform pInstance)
        {
            if (pInstance == null || !prefabOf.ContainsKey(pInstance) || despawned.Contains(pInstance))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + pInstance + " is not spawned here");
                return;
            }
            pInstance.gameObject.BroadcastMessage("OnDespawned");
            pInstance.gameObject.SetActive(false);
            pInstance.SetParent(transform);
            despawned.Add(pInstance);
        }
    }
}
