/*
 * Wraps a PathologicalGames SpawnPool to spawn a prefab under a parent with a given instance name,
 * optionally reusing an already spawned instance of that name. It can also despawn everything.
 * Prefabs are looked up by full path first, then by the last path segment.
 */
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 功能：
/// 对象池辅助：按预制体路径生成命名的实例，回收全部实例
/// </summary>
public static class PoolManagerHelper
{
    /// <summary>
    /// 从对象池生成一个实例，放到 parent 下并命名为 name
    /// </summary>
    /// <param name="pool">对象池</param>
    /// <param name="prefabPath">预制体路径，如 "YanWei/TargetPos"，池中按路径或最后一段名字查找</param>
    /// <param name="parent">父物体</param>
    /// <param name="name">实例名字</param>
    /// <param name="reuseSameName">为 true 时，池中已生成的同名实例直接复用，不再生成新的</param>
    /// <returns>实例，池中没有该预制体时为 null</returns>
    public static Transform SelfSpawn(SpawnPool pool, string prefabPath, Transform parent, string name, bool reuseSameName)
    {
        if (pool == null)
        {
            Debug.LogWarning("PoolManagerHelper SelfSpawn: 对象池为空");
            return null;
        }

        if (reuseSameName)
        {
            // The first spawned instance with a matching name is reparented with its local
            // transform kept and returned without spawning.
            foreach (Transform item in pool.spawned)
            {
                if (item != null && item.name == name)
                {
                    item.SetParent(parent, false);
                    return item;
                }
            }
        }

        Transform prefab = GetPrefab(pool, prefabPath);
        if (prefab == null)
        {
            Debug.LogWarning(string.Format("PoolManagerHelper SelfSpawn: 对象池 {0} 中没有预制体 {1}", pool.name, prefabPath));
            return null;
        }

        Transform instance = pool.Spawn(prefab, parent);
        // Renaming is what lets a later call with reuseSameName find this instance.
        instance.name = name;
        return instance;
    }

    /// <summary>
    /// 回收对象池生成的全部实例
    /// </summary>
    /// <param name="pool"></param>
    public static void SelfDespawnAll(SpawnPool pool)
    {
        if (pool == null)
            return;
        pool.DespawnAll();
    }

    /// <summary>
    /// 按路径查找预制体，找不到时按路径最后一段的名字查找
    /// </summary>
    private static Transform GetPrefab(SpawnPool pool, string prefabPath)
    {
        if (string.IsNullOrEmpty(prefabPath))
            return null;
        Transform prefab;
        if (pool.prefabs.TryGetValue(prefabPath, out prefab))
            return prefab;
        // For "YanWei/TargetPos" this tries "TargetPos". A path with no slash gives LastIndexOf
        // -1, so the whole path is tried again.
        string prefabName = prefabPath.Substring(prefabPath.LastIndexOf('/') + 1);
        if (pool.prefabs.TryGetValue(prefabName, out prefab))
            return prefab;
        return null;
    }
}
