using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Needs a target cell, picked by the player after a prompt; each subclass says which cells are
/// valid.
/// </summary>
[Serializable]
public abstract class TargetedEffect : BaseEffectScriptable
{
    [ValueDropdown("LocalizationIds")]
    [LocalizationRequired]
    [SerializeField]
    private string localizedTargetSelectionTextId;

    [UsedImplicitly]
    private List<string> LocalizationIds => Singleton<LocalizationManager>.Instance.IDs;

    public string TargetSelectionText => Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedTargetSelectionTextId);

    public override bool RequiresTarget()
    {
        return true;
    }
}
