/*
 * Shows a countdown above one spawn area while the area has no collectibles. It follows the area's
 * transform, shows the timer when the area empties, hides it when something spawns, and refreshes
 * the displayed seconds from the area's RefreshTimer once per second.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Serialization;

public class CollectibleTimer : IndicatorUI
{
    [SerializeField] private TimerUI timer;

    private CollectibleSpawnArea spawnArea;
    private readonly CompositeDisposable compositeDisposable = new();

    protected override void Awake()
    {
        base.Awake();
    }

    private void OnEnable()
    {
        compositeDisposable.Clear();
        // OnDisable drops the area listeners, so re-binding the stored area here restores them.
        if (null != spawnArea)
        {
            SetSpawnArea(spawnArea);
        }
        this.UpdateAsObservable()
            .Sample(TimeSpan.FromSeconds(1))
            .Subscribe(_ =>
            {
                // Only updates while the timer object is active, which is while the area is empty.
                if (null != spawnArea && timer.gameObject.activeSelf)
                {
                    timer.SetTimeLeftInSeconds(spawnArea.RefreshTimer);
                }
            });
    }
    private void OnDisable()
    {
        compositeDisposable.Clear();
    }

    public void SetSpawnArea(CollectibleSpawnArea collectibleSpawnArea)
    {
        spawnArea = collectibleSpawnArea;

        // Drops the listeners of any previously bound area, so a timer reacts to just one area at
        // a time.
        compositeDisposable.Clear();

        collectibleSpawnArea.OnEmptyCollectible.AsObservable().Subscribe(_ =>
        {
            timer.SetTimeLeftInSeconds(collectibleSpawnArea.RefreshTimer);
            timer.gameObject.SetActive(true);
        }).AddTo(compositeDisposable);

        collectibleSpawnArea.OnHasCollectible.AsObservable().Subscribe(_ =>
        {
            timer.gameObject.SetActive(false);
        }).AddTo(compositeDisposable);

        // Sets the starting visibility, because the area events only report later transitions.
        timer.gameObject.SetActive(!collectibleSpawnArea.HasCollectible);
        follow.Target = collectibleSpawnArea.transform;
    }
}
