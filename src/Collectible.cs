using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Collectible
{
    public string CollectibleId;
    public Vector3 Position;
    public Transform IconTransform;
    public CollectibleSpawn CollectibleSpawn { get; set; }

    /// <summary>
    /// The area where this collectible was spawned after this collectible is collected.
    /// </summary>
    public CollectibleSpawnArea CollectibleSpawnArea { get; set; }

    public int AreaId;
}
