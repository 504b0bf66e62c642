/*
 * Creates an icon for each collectible added to the spawned set and destroys it when that
 * collectible is removed. Icon taps are raised as the tapped-collectible game event, the same
 * event type that CollectCollectible listens for.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

public class CollectibleIconManager : MonoBehaviour
{
    [SerializeField, NotNull] private CollectibleIcon iconPrefab;
    [SerializeField, NotNull] private SpawnedCollectibles spawnedCollectibles;
    [SerializeField, NotNull] private GameEventCollectible gameEventTappedCollectible;

    /// <summary>
    /// These icons are instantiated and destroyed rather than pooled. Dictionary.Add throws if the
    /// same collectible is reported as added twice.
    /// </summary>
    readonly Dictionary<Collectible, CollectibleIcon> collectibleToIcon = new Dictionary<Collectible, CollectibleIcon>();
    readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    private void Awake()
    {
    }

    private void OnEnable()
    {
        // Clearing before subscribing keeps one subscription per event across enable cycles.
        compositeDisposable?.Clear();

        spawnedCollectibles.OnCollectibleAdded.AsObservable().Subscribe(OnSpawnedCollectible).AddTo(compositeDisposable);
        spawnedCollectibles.OnCollectibleRemoved.AsObservable().Subscribe(OnDespawnedCollectible).AddTo(compositeDisposable);
    }

    private void OnDisable()
    {
        compositeDisposable.Clear();
    }

    private void OnSpawnedCollectible(Collectible collectible)
    {
        var collectibleIcon = Instantiate(iconPrefab, transform);
        collectibleIcon.SetCollectible(collectible, OnCollectibleCollected);
        collectibleToIcon.Add(collectible, collectibleIcon);
    }

    private void OnCollectibleCollected(Collectible collectible)
    {
        gameEventTappedCollectible.Raise(collectible);
    }

    private void OnDespawnedCollectible(Collectible collectible)
    {
        // A collectible with no icon is ignored.
        if (collectibleToIcon.TryGetValue(collectible, out var collectibleIcon))
        {
            Destroy(collectibleIcon.gameObject);
            collectibleToIcon.Remove(collectible);
        }
    }

    /// <summary>
    /// Shows or hides every tracked icon without changing the mapping.
    /// </summary>
    public void ToggleAll(bool isShow)
    {
        foreach (var pair in collectibleToIcon)
        {
            pair.Value.gameObject.SetActive(isShow);
        }
    }
}
