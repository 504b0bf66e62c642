/*
 * Item component that holds a collectible's sprites, spawn groups and spawn prefab. It only
 * exposes serialized data and keeps the base Apply, Initialize and Kill behaviour.
 */
using System.Collections.Generic;

using UnityEngine;

public class CollectibleDataComponent : BaseItemComponentScriptable
{
    [SerializeField]
    private Sprite icon;
    [SerializeField]
    private Sprite groupIcon;
    [SerializeField]
    private List<SpawnGroup> spawnGroups = new List<SpawnGroup>();
    [SerializeField]
    private GameObject collectibleSpawnPrefab;
    
    #region Properties
    public Sprite Icon => icon;
    public Sprite GroupIcon => groupIcon;
    public GameObject CollectibleSpawnPrefab => collectibleSpawnPrefab;
    /// <summary>
    /// Returns the live serialized list, so changes made by callers change the asset itself.
    /// </summary>
    public List<SpawnGroup> SpawnGroups => spawnGroups;
    #endregion
}
