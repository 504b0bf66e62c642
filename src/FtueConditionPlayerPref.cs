/*
 * Completes when an FTUE player-pref flag stored in the game store's FTUE record becomes true.
 * Initialize first checks whether the key is already present and set. Failing that, it watches the
 * record for adds and replacements. An event counts only if it carries this key with a true value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionPlayerPref : BaseFtueConditionScriptable
{
    [ValueDropdown(nameof(PlayerPrefKeys))] [SerializeField]
    private string playerPrefKey;

    /// <summary>
    /// Not read by the success checks, which test only for a true flag.
    /// </summary>
    [SerializeField] private int requiredResult;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

    private IDisposable disposable;

    [UsedImplicitly]
    private List<string> PlayerPrefKeys => Singleton<Boot>.Instance.GameStore.FtueCollection.AllFtuePlayerPrefKey;

    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        var collection = Singleton<Boot>.Instance.GameStore.FtueCollection;
        var ftueRecord = collection.FtuePlayerPrefsRecord;
        
        // Both checks are needed: the key must already exist in the record, and GetKey must return
        // true for it.
        if (ftueRecord.ContainsKey(playerPrefKey) && collection.GetKey(playerPrefKey))
        {
            OnSuccess();
            // Returning early skips the subscription, because the condition has already succeeded.
            return;
        }
        
        // Adds and replacements are turned into (key, value) pairs so that one filter can handle
        // both. A removed key is not observed.
        disposable = Observable
            .Merge(
                ftueRecord.ObserveAdd().Select(itemEvent => new Tuple<string, bool>(itemEvent.Key, itemEvent.Value)),
                ftueRecord.ObserveReplace().Select(itemEvent => new Tuple<string, bool>(itemEvent.Key, itemEvent.NewValue))
                    )
            .Where(pair => pair.Item1 == playerPrefKey && pair.Item2)
            .Subscribe(_ => OnSuccess());
    }

    public override void OnSuccess()
    {
        base.OnSuccess();
        disposable?.Dispose();
    }
}
