/*
 * Asset pairing a speaker's portrait with a localization key for their name.
 * FtueNarrativeManager.DoShowNarrative reads Image and the resolved Name when a step names this
 * character.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Ftue/FtueNarrativeCharacter")]
public class FtueNarrativeCharacter : SerializedScriptableObject
{
    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string NameId;

    [NotNull]
    [SerializeField]
    public Sprite Image;

    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    public string Name => Singleton<LocalizationManager>.Instance.GetLocalizedText(NameId);
}
