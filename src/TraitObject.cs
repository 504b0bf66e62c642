using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Editor asset for one trait: its texts and icon, and the effect for each rating.
/// </summary>
[CreateAssetMenu(menuName = "Trait/TraitObject")]
public class TraitObject : SerializedScriptableObject
{
    [SerializeField, HideInInspector]
    private string id;
    [SerializeField]
    private Sprite icon;
    /// <summary>
    /// Indexed by rating: the effect and the levels a trait of that rating adds to its pet's.
    /// </summary>
    [SerializeField]
    private List<(TraitEffectScriptableObject effect, int currentBonus)> effectPowerPerRating =
        new List<(TraitEffectScriptableObject effect, int currentBonus)>();

    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ValueDropdown("LocalizationValues")]
    public string LocalizedTraitDescriptionID;

    public string Id => id;
    public Sprite Icon => icon;
    public IList<(TraitEffectScriptableObject effect, int currentBonus)> EffectPowerPerRating => effectPowerPerRating;
    public string TraitDescription => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedTraitDescriptionID);
}
