/*
 * Succeeds when defeats reach enemyCount. It starts from the defeats already at unlocked enemy
 * spawn points, then adds one per later defeat-count change, waiting for the world to load if
 * needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;


public class FtueConditionEnemyDefeated : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private int enemyCount;
    [UsedImplicitlyAttribute]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [LocalizationRequiredAttribute]
    [ValueDropdown(nameof(LocalizationValues))]
    public string LocalizedDescID;
    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }
    
    private IDisposable mainDisposable;
    private IDisposable disposable;
    private void DoInitialize()
    {
        // Starting total: the sum of DefeatCount over spawn points that are unlocked and in the
        // Enemy state.
        var totalDefeatedCount = Singleton<SpawnManager>.Instance.Spawners
            .Where(spawn => !spawn.IsLocked &&
                            spawn.SpawnState == SpawnPoint.SpawnPointState.Enemy)
            .Select(spawn => spawn.DefeatCount.Value).Sum();

        if (totalDefeatedCount >= enemyCount)
        {
            OnSuccess();
        }
        else
        {
            disposable?.Dispose();
            // Each DefeatCount notification adds one. Skip drops one notification per spawner, the
            // current values a reactive property emits on subscription. For example, enemyCount 5
            // with 3 already defeated needs two more notifications.
            disposable = Singleton<SpawnManager>.Instance.Spawners.Select(spawn => spawn.DefeatCount).Merge().Skip(Singleton<SpawnManager>.Instance.Spawners.Length).Subscribe(_ =>
            {
                totalDefeatedCount++;
                if (totalDefeatedCount >= enemyCount)
                {
                    OnSuccess();
                }
            });
        }
    }

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);
        // Spawners are read only inside a loaded world; otherwise setup waits for OnWorldLoaded.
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

    /// <summary>
    /// Stops both listeners, so later defeats cannot report success again.
    /// </summary>
    public override void OnSuccess()
    {
        mainDisposable?.Dispose();
        disposable?.Dispose();
        base.OnSuccess();
    }
}
