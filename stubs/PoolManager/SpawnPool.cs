// Stand-in for PoolManager (PathologicalGames), a Unity plug-in no registry serves: a SpawnPool component
// that makes instances of its prefabs, keeps despawned ones (inactive, under the pool) for reuse, and
// tells an instance's components OnSpawned(pool) / OnDespawned(pool) as it comes and goes.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        /// <summary>The pool's prefabs by name (filled by whoever sets the pool up).</summary>
        public Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

        readonly List<Transform> spawnedList = new List<Transform>();
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly List<Transform> despawned = new List<Transform>();

        /// <summary>The instances now out of the pool, oldest first.</summary>
        public IList<Transform> spawned => spawnedList.AsReadOnly();

        /// <summary>
        /// An instance of the prefab under parent, at the prefab's local position and rotation: a
        /// despawned one again if there is one, else a new copy. Active when OnSpawned is sent.
        /// </summary>
        public Transform Spawn(Transform prefab, Transform parent)
        {
            var instance = despawned.FirstOrDefault(t => t != null && prefabOf[t] == prefab);
            if (instance != null) despawned.Remove(instance);
            else
            {
                instance = Instantiate(prefab, parent, false);
                prefabOf[instance] = prefab;
            }
            instance.SetParent(parent, false);
            instance.localPosition = prefab.localPosition;
            instance.localRotation = prefab.localRotation;
            spawnedList.Add(instance);
            instance.gameObject.SetActive(true);
            Tell(instance, "OnSpawned");
            return instance;
        }

        /// <summary>Puts a spawned instance back: OnDespawned is sent, then it is made inactive under the pool.</summary>
        public void Despawn(Transform instance)
        {
            if (!spawnedList.Remove(instance))
            {
                Debug.LogWarning(string.Format("SpawnPool {0}: {1} was not spawned by this pool", name, instance == null ? "null" : instance.name));
                return;
            }
            Tell(instance, "OnDespawned");
            instance.gameObject.SetActive(false);
            instance.SetParent(transform, false);
            despawned.Add(instance);
        }

        public void DespawnAll()
        {
            foreach (var instance in spawnedList.ToArray()) Despawn(instance);
        }

        // Calls method(SpawnPool) or method() on every component of the instance and its children.
        void Tell(Transform instance, string method)
        {
            foreach (var c in instance.GetComponentsInChildren<MonoBehaviour>(true))
                for (var type = c.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    var m = type.GetMethod(method, flags, null, new[] { typeof(SpawnPool) }, null);
                    var args = new object[] { this };
                    if (m == null) { m = type.GetMethod(method, flags, null, System.Type.EmptyTypes, null); args = null; }
                    if (m == null) continue;
                    try { m.Invoke(c, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    break;
                }
        }
    }
}
