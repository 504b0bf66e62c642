/*
 * Compares another FTUE's completion with isCompleted. When true, it succeeds once that FTUE is
 * successful, now or later through FtueCollection.OnFtueComplete. When false, it succeeds only if
 * that FTUE is not yet successful at initialization.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionFtueCompleted : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private FtueScriptableObject ftueScriptableObject;

    [NotNull] [SerializeField] private bool isCompleted;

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

    private IDisposable disposable;
    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        if (isCompleted)
        {
            if (ftueScriptableObject.IsSuccessful())
            {
                OnSuccess();
            }
            else if (isCompleted)
            {
                // Later completions arrive as FTUE ids, and only this FTUE's id passes the filter.
                disposable = Boot.Instance.GameStore.FtueCollection.OnFtueComplete.AsObservable().Where(ftueId => ftueScriptableObject.FtueId == ftueId).Subscribe(_ =>
                {
                    OnSuccess();
                });
            }
        }
        else
        {
            // This branch never subscribes, so an FTUE already successful here leaves the
            // condition unmet.
            if (!ftueScriptableObject.IsSuccessful())
            {
                OnSuccess();
            }
        }
    }

    /// <summary>
    /// The listener is disposed after base success handling runs.
    /// </summary>
    public override void OnSuccess()
    {
        base.OnSuccess();
        disposable?.Dispose();
    }
}
