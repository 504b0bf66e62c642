/*
 * Shared asset listing every collectible currently spawned and broadcasting adds and removes.
 * Spawn points add collectibles through SetCollectible. Spawn areas and spawn points filter the
 * broadcasts by back-reference to track their own collectibles. Removing a collectible returns its
 * spawn object to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class CollectibleEvent : UnityEvent<Collectible>
{
}

[CreateAssetMenu(menuName = "Collectibles/Spawned Collectibles")]
public class SpawnedCollectibles : ScriptableObject, IEnumerable<Collectible>
{
    private readonly List<Collectible> collectibles = new List<Collectible>();

    public CollectibleEvent OnCollectibleAdded = new CollectibleEvent();
    public CollectibleEvent OnCollectibleRemoved = new CollectibleEvent();

    public void Add(Collectible collectible)
    {
        // Duplicates are ignored, so the add event fires once per collectible.
        if (!collectibles.Contains(collectible))
        {
            collectibles.Add(collectible);
            OnCollectibleAdded.Invoke(collectible);
        }
    }

    public void Remove(Collectible collectible)
    {
        // The collectible is out of the list before the event fires, so counts read by listeners
        // already exclude it.
        if (collectibles.Remove(collectible))
        {
            PoolManager.Despawn(collectible.CollectibleSpawn.transform);
            OnCollectibleRemoved.Invoke(collectible);
        }
    }

    public IEnumerator<Collectible> GetEnumerator()
    {
        return collectibles.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return collectibles.GetEnumerator();
    }

    public void Clear()
    {
        // Walks backwards and raises the removed event for each collectible while it is still in
        // the list; the list is emptied only at the end.
        for (var i = collectibles.Count - 1; i >= 0; i--)
        {
            OnCollectibleRemoved.Invoke(collectibles[i]);
            
            // The Unity object check skips collectibles whose spawn object was never set or has
            // been destroyed.
            if (collectibles[i].CollectibleSpawn)
            {
                PoolManager.Despawn(collectibles[i].CollectibleSpawn.transform);    
            }
        }

        collectibles.Clear();
    }

    /// <summary>
    /// A read-only view of the live list, not a copy. ZoneCollectibles.Save copies it before Clear
    /// empties it.
    /// </summary>
    public IList<Collectible> GetList()
    {
        return collectibles.AsReadOnly();
    }
}
