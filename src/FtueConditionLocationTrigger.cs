/*
 * Completes when the location-trigger manager reports the configured trigger id. Initialize
 * subscribes to the manager's trigger stream, filtered to that one id. OnSuccess ends the
 * subscription before the base class runs its success handling.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionLocationTrigger : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private string LocationTriggerId;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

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

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        disposable?.Dispose();
        // Ids are compared as strings by value, so only an exact match with LocationTriggerId
        // counts.
        disposable = Singleton<FtueLocationTriggerManager>.Instance.OnFtueLocationTriggered.Where(id => id == LocationTriggerId).Subscribe(_ => OnSuccess());
    }

    public override void OnSuccess()
    {
        // Disposing first means a second report of the same id during base success handling does
        // not run OnSuccess again.
        disposable?.Dispose();
        base.OnSuccess();
    }
}
