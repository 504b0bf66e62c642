/*
 * Tracks the collectibles currently placed in one spawn area and turns count changes into two
 * events: one when the area goes from empty to holding something, and one when it drops back to
 * empty. It learns of changes by filtering the shared SpawnedCollectibles add and remove events to
 * collectibles whose area field is this object. The spawn manager writes RefreshTimer and reads
 * radius, spawnGroup and hasToSpawnOnNavMesh to place collectibles. GetPosition gives ground,
 * center or top points from the collider.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class CollectibleSpawnArea : MonoBehaviour, IVolume
{
    [SerializeField] private bool isStatic = false;
    [SerializeField] private SpawnedCollectibles spawnedCollectibles;

    /// <summary>
    /// Kept separately from the shared set, so HasCollectible and NoOfSpawnedCollectible count only
    /// this area's collectibles.
    /// </summary>
    private readonly List<Collectible> collectibles = new();

    public UnityEvent OnEmptyCollectible = new UnityEvent();
    public UnityEvent OnHasCollectible = new UnityEvent();

    private Collider colliderCollectibleSpawnArea;
    public bool IsStatic => isStatic;

    /// <summary>
    /// Seconds left until the zone's next refresh. The spawn manager writes it, and the timer UI
    /// reads it.
    /// </summary>
    public float RefreshTimer { get; set; }
    public bool hasToSpawnOnNavMesh = false;
    public bool HasCollectible => collectibles.Count > 0;
    /// <summary>
    /// Radius, in world units, of the horizontal disc around the transform in which spawn positions
    /// are picked.
    /// </summary>
    public float radius;
    public SpawnGroup spawnGroup;

    private readonly CompositeDisposable compositeDisposable = new();

    private void Awake()
    {
        colliderCollectibleSpawnArea = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        // Cleared first so that enabling twice does not count each collectible twice.
        compositeDisposable.Clear();
        spawnedCollectibles.OnCollectibleAdded.AsObservable().Where(collectible => collectible.CollectibleSpawnArea == this).Subscribe(OnSpawnedCollectible).AddTo(compositeDisposable);
        spawnedCollectibles.OnCollectibleRemoved.AsObservable().Where(collectible => collectible.CollectibleSpawnArea == this).Subscribe(OnDespawnedCollectible).AddTo(compositeDisposable);
    }

    private void OnDisable()
    {
        compositeDisposable.Clear();
    }

    private void OnSpawnedCollectible(Collectible collectible)
    {
        // The count is read before Add, so the event fires only on the 0 to 1 transition; going
        // from 1 to 2 raises nothing.
        var hasCollectible = collectibles.Count > 0;
        collectibles.Add(collectible);

        if (!hasCollectible)
        {
            OnHasCollectible.Invoke();
        }
    }

    private void OnDespawnedCollectible(Collectible collectible)
    {
        var hasCollectible = collectibles.Count > 0;
        // Removing a collectible that is not in the list changes nothing. The before-and-after
        // check means OnEmptyCollectible fires only when a removal actually empties a non-empty
        // list.
        collectibles.Remove(collectible);

        if (hasCollectible && collectibles.Count == 0)
        {
            OnEmptyCollectible.Invoke();
        }
    }

    public int NoOfSpawnedCollectible()
    {
        return collectibles.Count;
    }

    /// <summary>
    /// Same rules as the spawn point: Center and Head need the collider and otherwise return
    /// Vector3.zero.
    /// </summary>
    public Vector3 GetPosition(LocationType locationType = LocationType.Ground)
    {
        var position = Vector3.zero;

        switch (locationType)
        {
            case LocationType.Ground:
                position = transform.position;
                break;
            case LocationType.Center:
                if (null != colliderCollectibleSpawnArea)
                {
                    position = colliderCollectibleSpawnArea.bounds.center;
                }

                break;
            case LocationType.Head:
                if (null != colliderCollectibleSpawnArea)
                {
                    position = colliderCollectibleSpawnArea.bounds.center +
                               Vector3.up * colliderCollectibleSpawnArea.bounds.extents.y;
                }

                break;
        }

        return position;
    }
}
