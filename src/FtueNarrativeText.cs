/*
 * One dialogue step: an optional speaker, localization keys for the speech and hint texts, and the
 * screen anchor for the panel. An unresolved key yields LocalizationManager.UnlocalizedText, which
 * FtueNarrativeManager treats as "nothing to show" for that panel.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class FtueNarrativeText
{
    public FtueNarrativeCharacter NarrativeCharacter;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedNarrativeTextId;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedHintTextId;

    public UILocator.Locator Locator;

    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    public string LocalizedNarrativeText => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedNarrativeTextId);

    [ShowInInspector]
    [ReadOnly]
    public string LocalizedHintText => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedHintTextId);
}
