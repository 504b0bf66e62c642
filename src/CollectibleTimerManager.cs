/*
 * Keeps one CollectibleTimer for each static spawn area in the runtime set. Each OnChanged from
 * the set destroys the existing timers and creates new ones from the current Items. ToggleAll
 * shows or hides every timer together.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class CollectibleTimerManager : MonoBehaviour
{
    [SerializeField] private CollectibleTimer timerPrefab;
    [SerializeField] private CollectibleSpawnAreaRuntimeSet spawnedAreaRuntimeSet;

    private readonly Dictionary<CollectibleSpawnArea, CollectibleTimer> spawnAreaToTimer =
        new Dictionary<CollectibleSpawnArea, CollectibleTimer>();

    private CompositeDisposable compositeDisposable = new();

    private void Awake()
    {
        // The set is a shared asset and can still hold areas from earlier use, so it is emptied at
        // startup.
        spawnedAreaRuntimeSet.Clear();
    }

    private void OnEnable()
    {
        compositeDisposable.Clear();
        RefreshTimers();
        spawnedAreaRuntimeSet.OnChanged.AsObservable().Subscribe(_ => RefreshTimers()).AddTo(this);
    }

    private void OnDisable()
    {
        compositeDisposable.Clear();
    }

    private void RefreshTimers()
    {
        ClearTimers();

        foreach (var spawnArea in spawnedAreaRuntimeSet.Items)
        {
            // Non-static areas get no timer.
            if (spawnArea.IsStatic)
            {
                var collectibleTimer = Instantiate(timerPrefab, transform);
                collectibleTimer.SetSpawnArea(spawnArea);
                // Dictionary.Add throws on a repeated key. ClearTimers empties the map before each
                // rebuild.
                spawnAreaToTimer.Add(spawnArea, collectibleTimer);
            }
        }
    }

    private void ClearTimers()
    {
        foreach (var kvp in spawnAreaToTimer)
        {
            // Destroying the timer object also runs its OnDisable, which drops its area
            // subscriptions.
            Destroy(kvp.Value.gameObject);
        }

        spawnAreaToTimer.Clear();
    }

    private void OnDestroy()
    {
        ClearTimers();
    }

    public void ToggleAll(bool isShow)
    {
        foreach (var kvp in spawnAreaToTimer)
        {
            kvp.Value.gameObject.SetActive(isShow);
        }
    }
}
