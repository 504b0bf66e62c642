/*
 * Reports success once the current spawn point is in the configured state and its defeat count
 * matches the configured expectation. Initialize first waits for the world to load if needed, then
 * checks at once and otherwise rechecks after every battle-end event. OnSuccess disposes both the
 * world-load and the battle-end subscriptions before passing control to the base class.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionSpawnPointTypeDefeated : BaseFtueConditionScriptable
{
    [NotNull]
    [SerializeField]
    private SpawnPoint.SpawnPointState spawnPointState;

    [NotNull]
    [SerializeField]
    private GameEvent gameEventBattleEnd;

    [NotNull]
    [SerializeField]
    private bool isDefeated = true;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

    private CompositeDisposable disposable = new CompositeDisposable();

    private IDisposable mainDisposable;

    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }

    /// <summary>
    /// Either succeeds straight away or keeps a battle-end subscription in the shared
    /// CompositeDisposable, which OnSuccess clears.
    /// </summary>
    private void DoInitialize()
    {
        if (IsSpawnPointTypeDefeated())
        {
            OnSuccess();
        }
        else
        {
            gameEventBattleEnd.Event.AsObservable().Subscribe(_ =>
            {
                if (IsSpawnPointTypeDefeated())
                {
                    OnSuccess();
                }
            }).AddTo(disposable);
        }
    }

    /// <summary>
    /// With isDefeated true and DefeatCount 0 this is false; after a battle raises DefeatCount to 1
    /// it becomes true. A missing spawn point or a different state always gives false.
    /// </summary>
    private bool IsSpawnPointTypeDefeated()
    {
        var spawnPoint = Singleton<SpawnManager>.Instance.SpawnPoint;
        if (spawnPoint && spawnPoint.SpawnState == spawnPointState)
        {
            return isDefeated ? spawnPoint.DefeatCount.Value > 0 : spawnPoint.DefeatCount.Value <= 0;
        }
        return false;
    }

    /// <summary>
    /// Out of the world, any earlier world-load subscription is disposed first, so only one pending
    /// DoInitialize stays registered.
    /// </summary>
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
            mainDisposable = Singleton<GameStateManager>.Instance.OnWorldLoaded.Subscribe(_ =>
            {
                DoInitialize();
            });
        }
    }

    /// <summary>
    /// Tears down the subscriptions before base.OnSuccess, so later battle-end events cannot report
    /// success again.
    /// </summary>
    public override void OnSuccess()
    {
        mainDisposable?.Dispose();
        disposable?.Clear();
        base.OnSuccess();
    }
}
