/*
 * A condition met from the start, carrying only a localized description.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;


public class FtueConditionEmpty : BaseFtueConditionScriptable
{
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [LocalizationRequiredAttribute]
    [ValueDropdown(nameof(LocalizationValues))]
    public string LocalizedDescID;
    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);
        // The flag is set directly after base initialization, without calling OnSuccess.
        isSuccessful = true;
    }

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }
}
