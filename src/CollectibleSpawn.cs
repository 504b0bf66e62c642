/*
 * Marks the scene object for one spawned collectible. SetCollectible links it to its Collectible
 * and registers that collectible in the shared SpawnedCollectibles set. Tapping raises the
 * tapped-collectible game event. While enabled, it listens to the set's removal broadcasts and
 * fires its own collected event only when the removed collectible points back to this spawn.
 * GetPosition returns ground, center or top points taken from the attached collider.
 */
using System;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class CollectibleSpawn : MonoBehaviour, IVolume, ITappable
{
    [NotNull, SerializeField] private SpawnedCollectibles spawnedCollectibles = default;

    [NotNull, SerializeField] private GameEventCollectible gameEventTappedCollectible = default;

    [SerializeField] private UnityEvent onCollectibleCollected = new UnityEvent();
    [SerializeField] private UnityEvent onCollectibleSpawned = new UnityEvent();

    /// <summary>
    /// Holds the removal subscription. It is cleared on disable and again before resubscribing on
    /// enable, so a pooled object reused many times does not stack listeners.
    /// </summary>
    private readonly CompositeDisposable compositeDisposable = new();

    private Collider collectibleSpawnCollider;
    private Collectible collectible;

    private void Awake()
    {
        collectibleSpawnCollider = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        // Fires on every enable, which includes each time the object is reused from the pool.
        onCollectibleSpawned.Invoke();
        compositeDisposable.Clear();

        spawnedCollectibles.OnCollectibleRemoved
            .AsObservable()
            .Subscribe(spawnedCollectible =>
            {
                // Removal events are broadcast for every collectible in the set. The
                // back-reference written by SetCollectible is what narrows them to this spawn.
                if (this == spawnedCollectible.CollectibleSpawn)
                {
                    onCollectibleCollected.Invoke();
                }
            })
            .AddTo(compositeDisposable);
    }

    private void OnDisable()
    {
        compositeDisposable.Clear();
    }

    /// <summary>
    /// Without a collider, Center and Head return Vector3.zero rather than the transform position.
    /// Head is the top of the bounds: a center y of 1 with extents y of 0.5 gives y 1.5.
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
                if (null != collectibleSpawnCollider)
                {
                    position = collectibleSpawnCollider.bounds.center;
                }

                break;
            case LocationType.Head:
                if (null != collectibleSpawnCollider)
                {
                    position = collectibleSpawnCollider.bounds.center +
                               Vector3.up * collectibleSpawnCollider.bounds.extents.y;    
                }

                break;
        }

        return position;
    }

    public void SetCollectible(Collectible collectible)
    {
        this.collectible = collectible;
        // Set before Add, so the collectible already points at this spawn when the set raises its
        // events and when the set later despawns it through this reference.
        collectible.CollectibleSpawn = this;
        spawnedCollectibles.Add(collectible);
    }

    public void Tap()
    {
        // A tap before SetCollectible has run raises nothing.
        if (collectible == null)
        {
            return;
        }

        gameEventTappedCollectible.Raise(collectible);
    }
}
