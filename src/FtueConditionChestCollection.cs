/*
 * Succeeds when the player holds no chest for rewardObject, or holds one if invertCondition is
 * set. The check waits for the world to load, runs once, then re-runs each time a chest is
 * removed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

[Serializable]
public class FtueConditionChestCollection : BaseFtueConditionScriptable
{
    [SerializeField] private RewardObject rewardObject;
    
    [UsedImplicitlyAttribute]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [LocalizationRequiredAttribute]
    [ValueDropdown(nameof(LocalizationValues))]
    public string LocalizedDescID;
    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    private IDisposable mainDisposable;
    private IDisposable disposable;

    [SerializeField] private bool invertCondition;
    
    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }

    private void DoInitialize()
    {
        var chestCollection = Boot.Instance.SaveSystem.ChestCollection;
        var condition = !chestCollection.HasChestWithRewardId(this.rewardObject.Id);
        // invertCondition flips the result: false succeeds with no such chest, true succeeds while
        // one exists.
        if (invertCondition? !condition : condition)
        {
            this.OnSuccess();
        }
        else
        {
            disposable?.Dispose();
            // Re-checks happen only on chest removal, with the listener replaced on each setup.
            disposable = chestCollection.OnChestRemoved.AsObservable().Subscribe(_ =>
            {
                var currentCondition = !chestCollection.HasChestWithRewardId(this.rewardObject.Id);
                if (invertCondition? !currentCondition : currentCondition)
                {
                    this.OnSuccess();
                }
            });
        }
    }
    
    public override void Initialize(Action callback)
    {
        base.Initialize(callback);
        // ChestCollection is read only inside a loaded world; otherwise the check is deferred
        // until OnWorldLoaded fires.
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
    /// Releases both the world-load and chest-removal listeners before reporting success.
    /// </summary>
    public override void OnSuccess()
    {
        mainDisposable?.Dispose();
        disposable?.Dispose();
        base.OnSuccess();
    }
}
