using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out instances of prefabs, reusing despawned ones before instantiating new ones.
/// </summary>
public class PoolableObjectManager
{
    private readonly Dictionary<PoolableObject, List<PoolableObject>> _despawned = new Dictionary<PoolableObject, List<PoolableObject>>();
    private readonly Dictionary<PoolableObject, PoolableObject> _prefabs = new Dictionary<PoolableObject, PoolableObject>();
    private readonly HashSet<PoolableObject> _inPool = new HashSet<PoolableObject>();

    public T SpawnObject<T>(T prefab, bool detach = true) where T : PoolableObject
    {
        return SpawnObject(prefab, prefab.transform.position, prefab.transform.rotation, detach);
    }

    public T SpawnObject<T>(T prefab, Vector3 position, bool detach = true) where T : PoolableObject
    {
        return SpawnObject(prefab, position, prefab.transform.rotation, detach);
    }

    /// <summary>
    /// With detach, a reused instance leaves the parent its last user gave it; callers that pass
    /// false set the parent themselves or never give one.
    /// </summary>
    public T SpawnObject<T>(T prefab, Vector3 position, Quaternion rotation, bool detach = true) where T : PoolableObject
    {
        if (!_despawned.TryGetValue(prefab, out var free))
        {
            free = new List<PoolableObject>();
            _despawned.Add(prefab, free);
        }

        // Destroyed instances are dropped rather than handed out again.
        free.RemoveAll(x => !x);
        T instance;
        if (free.Count > 0)
        {
            instance = (T)free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
            _inPool.Remove(instance);
            if (detach)
            {
                instance.transform.SetParent(null);
            }
        }
        else
        {
            instance = Object.Instantiate(prefab);
            instance.PoolableObjectManager = this;
            _prefabs.Add(instance, prefab);
        }

        instance.Spawn(position, rotation);
        return instance;
    }

    public void Despawn(PoolableObject instance)
    {
        // A second despawn of an object already back in the pool changes nothing.
        if (!_inPool.Add(instance))
        {
            return;
        }

        instance.Deactivate();
        _despawned[_prefabs[instance]].Add(instance);
    }
}
