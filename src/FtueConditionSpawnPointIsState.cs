/*
 * Completes when a spawn point with a given guid is in the configured SpawnPointState. When not in
 * the world, the lookup is deferred until OnWorldLoaded. The world-load subscription stays open
 * until success, so each world load repeats the lookup. The spawn point's current state is checked
 * once, then re-read on every state-change event. OnSuccess disposes both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class FtueConditionSpawnPointIsState : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private string spawnPointId;
    [NotNull] [SerializeField] private SpawnPoint.SpawnPointState spawnPointState;
    
    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

    private IDisposable mainDisposable;
    private IDisposable disposable;

    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }

    private void DoInitialize()
    {
        // If no spawner's Guid matches spawnPointId, nothing is checked or subscribed, and the
        // condition waits for a later world load.
        var spawnPoint = Singleton<SpawnManager>.Instance.Spawners.FirstOrDefault(spawn => spawn.Guid == spawnPointId);
        if (spawnPoint)
        {
            if (spawnPoint.SpawnState == spawnPointState)
            {
                OnSuccess();
            }
            else
            {
                // Replaces any watch left by an earlier world load, so only the most recently
                // found spawner is observed.
                disposable?.Dispose();
                disposable = spawnPoint.OnSpawnPointStateChanged.AsObservable().Subscribe(_ =>
                {
                    // The event payload is ignored. The spawner's SpawnState property is read at
                    // the moment of each state change and compared with the target.
                    if (spawnPoint.SpawnState == spawnPointState)
                    {
                        OnSuccess();
                    }
                });
            }
        }
    }

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        // Outside the world, the spawners cannot be searched yet, so the check is deferred until
        // the next world load.
        if (Singleton<GameStateManager>.Instance.IsInWorld)
        {
            DoInitialize();
        }
        else
        {
            mainDisposable?.Dispose();
            mainDisposable = Singleton<GameStateManager>.Instance.OnWorldLoaded.Subscribe(_ => DoInitialize());
        }
    }

    public override void OnSuccess()
    {
        mainDisposable?.Dispose();
        disposable?.Dispose();
        base.OnSuccess();
    }
}
