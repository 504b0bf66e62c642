/*
 * Completes based on how many times a spawn point with a given guid has been defeated. isDefeated
 * selects the test: a defeat count above zero, or one of zero or less. If the world is not loaded,
 * the lookup waits for OnWorldLoaded. The world-load subscription stays open until success, so
 * each world load repeats the lookup and the check. OnSuccess disposes both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionSpawnPointDefeated : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private string spawnPointId;
    /// <summary>
    /// Chooses which test applies: true needs at least one defeat, false needs none.
    /// </summary>
    [NotNull] [SerializeField] private bool isDefeated = true;
    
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
        // The spawn point is looked up by comparing each spawner's Guid with spawnPointId.
        var spawnPoint = Singleton<SpawnManager>.Instance.Spawners.FirstOrDefault(spawn => spawn.Guid == spawnPointId);

        // If no spawner matches, nothing is subscribed and the condition stays pending until a
        // later world load finds one.
        if (spawnPoint)
        {
            var defeatCount = spawnPoint.DefeatCount.Value;

            // For example, isDefeated true with a count of 0 subscribes and waits, and success
            // follows when the count becomes 1. With isDefeated false, a count of 0 succeeds at
            // once.
            if (isDefeated ? defeatCount > 0 : defeatCount <= 0) OnSuccess();
            else
            {
                // When a later world load repeats the lookup, this drops the watch on the previous
                // spawner before starting a new one.
                disposable?.Dispose();
                disposable = spawnPoint.DefeatCount.Where(val => isDefeated ? val > 0 : val <= 0).Subscribe(_ => OnSuccess());
            }
        }
    }

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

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
