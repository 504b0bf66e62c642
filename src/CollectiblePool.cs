/*
 * Serializable entries giving each zone id a list of weighted collectible items, where Weight is
 * the item's relative share of its pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct CollectiblePoolEntry
{
    public List<CollectibleItemEntry> Pool;
    public int ZoneId;
}

[Serializable]
public struct CollectibleItemEntry
{
    public ItemScriptableObject Item;
    public int Weight;
}
