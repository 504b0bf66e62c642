using System;
using UnityEngine;

/// <summary>
/// One prefab that PoolManager keeps in stock, and how many copies it makes up front.
/// </summary>
[Serializable]
public class PoolItem
{
    public GameObject prefab;
    public int poolCount;

    /// <summary>
    /// The copy keeps the prefab's name, since the pool finds its stock by name.
    /// </summary>
    public Transform Spawn(Transform parent)
    {
        var instance = UnityEngine.Object.Instantiate(prefab, parent);
        instance.name = prefab.name;
        return instance.transform;
    }
}
