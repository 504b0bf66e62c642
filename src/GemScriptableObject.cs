/*
 * Editor asset describing one gem type, edited in the inspector through Odin, which lets Unity
 * keep the dictionary and interface-valued map it could not serialize alone. Each private
 * serialized field is exposed through a read-only property, but the list and dictionary properties
 * return the live collections, so code that adds to them changes the asset itself. Name and
 * description are stored as localization ids chosen from a dropdown and turned into text by
 * LocalizationManager on every read. MatchWith is the only logic and checks matching in one
 * direction.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Editor asset for one gem type: its prefab, board rules, health, effects, buffs and match effects.
/// </summary>
[CreateAssetMenu(menuName = "Puzzle/Gem")]
public class GemScriptableObject : SerializedScriptableObject
{
    /// <summary>
    /// Hidden in the inspector and never assigned by this class, so Guid returns whatever value was
    /// serialized into the asset.
    /// </summary>
    [SerializeField, HideInInspector] private string guid;
    /// <summary>
    /// The dropdown finds its choices by the string name of the LocalizationValues property, so
    /// renaming that property silently breaks the dropdown.
    /// </summary>
    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    [SerializeField] private string localizedGemNameId;
    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    [SerializeField] private string localizedGemDescriptionId;
    /// <summary>
    /// AssetsOnly only accepts project assets here, not objects from an open scene.
    /// </summary>
    [SerializeField, AssetsOnly] private GameObject gemPrefab;
    [SerializeField] private Transform onPlayerHealthDamageProjectilePrefab;

    /// <summary>
    /// These five flags default to true and the rest to false, so a new gem asset starts swappable,
    /// movable, destructible, replaceable and shuffleable.
    /// </summary>
    [SerializeField] private bool isSwappable = true;
    [SerializeField] private bool isMovable = true;
    [SerializeField] private bool isDestructible = true;
    [SerializeField] private bool canBeReplaced = true;
    [SerializeField] private bool canShuffle = true;
    [SerializeField] private bool canTapToActivate;
    [SerializeField] private bool canActivateOnDestroy;
    [SerializeField] private bool notMovableWhenChained;
    [SerializeField] private bool reduceGemHealthOnNearbyMatched;
    [SerializeField] private List<GemScriptableObject> reducedGemHealthWhenMatchingGems = new List<GemScriptableObject>();
    /// <summary>
    /// Other gem types this one matches with, besides its own.
    /// </summary>
    [SerializeField] private List<GemScriptableObject> matchesWith = new List<GemScriptableObject>();
    [SerializeField] private int matchPriority;
    [SerializeField] private ProgressionValueInt chainHealthProgression = new ProgressionValueInt();
    [SerializeField] private ProgressionValueInt gemHealthProgression = new ProgressionValueInt();

    [SerializeField] private List<BaseEffectScriptable> matchEffects = new List<BaseEffectScriptable>();
    [SerializeField] private List<BaseEffectScriptable> enemyPassiveTurnEffects = new List<BaseEffectScriptable>();
    [SerializeField] private List<BaseEffectScriptable> playerPassiveTurnEffects = new List<BaseEffectScriptable>();
    [SerializeField] private List<BaseEffectScriptable> positionEffects = new List<BaseEffectScriptable>();
    [SerializeField] private List<BaseEffectScriptable> onCreateEffects = new List<BaseEffectScriptable>();
    [SerializeField] private List<BaseEffectScriptable> onRemoveEffects = new List<BaseEffectScriptable>();
    [SerializeField] private List<BaseEffectScriptable> onHealthChangedEffects = new List<BaseEffectScriptable>();
    [SerializeField] private List<BaseGemBuffObject> gemBuffObjects = new List<BaseGemBuffObject>();
    /// <summary>
    /// A Dictionary keyed by GemMatchPriority with interface values is stored through Odin's
    /// serializer, since Unity's own serializer skips both.
    /// </summary>
    [SerializeField] private Dictionary<GemMatchPriority, IMatchEffectsObject> matchEffectsMap = new Dictionary<GemMatchPriority, IMatchEffectsObject>();

    /// <summary>
    /// Only referenced by name from the ValueDropdown attributes, so it is marked as used; each
    /// read builds a new list from the current localization keys.
    /// </summary>
    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    #region property
    public string Guid => guid;
    /// <summary>
    /// Looked up again on each read; an empty or unknown id gives
    /// LocalizationManager.UnlocalizedText instead of null, so callers compare against that
    /// constant.
    /// </summary>
    public string GemName => Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedGemNameId);
    public string GemDescription => Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedGemDescriptionId);
    public GameObject GemPrefab => gemPrefab;
    public Transform OnPlayerHealthDamageProjectilePrefab => onPlayerHealthDamageProjectilePrefab;
    public bool IsSwappable => isSwappable;
    public bool IsMovable => isMovable;
    public bool IsDestructible => isDestructible;
    public bool CanBeReplaced => canBeReplaced;
    public bool CanShuffle => canShuffle;
    public bool CanTapToActivate => canTapToActivate;
    public bool CanActivateOnDestroy => canActivateOnDestroy;
    public bool NotMovableWhenChained => notMovableWhenChained;
    public bool ReduceGemHealthOnNearbyMatched => reduceGemHealthOnNearbyMatched;
    public List<GemScriptableObject> ReducedGemHealthWhenMatchingGems => reducedGemHealthWhenMatchingGems;
    public int MatchPriority => matchPriority;
    public ProgressionValueInt ChainHealthProgression => chainHealthProgression;
    public ProgressionValueInt GemHealthProgression => gemHealthProgression;
    /// <summary>
    /// Returns the serialized list itself, not a copy; adding or removing effects here alters the
    /// shared asset for every gem of this type.
    /// </summary>
    public List<BaseEffectScriptable> MatchEffects => matchEffects;
    public List<BaseEffectScriptable> EnemyPassiveTurnEffects => enemyPassiveTurnEffects;
    public List<BaseEffectScriptable> PlayerPassiveTurnEffects => playerPassiveTurnEffects;
    public List<BaseEffectScriptable> PositionEffects => positionEffects;
    public List<BaseEffectScriptable> OnCreateEffects => onCreateEffects;
    public List<BaseEffectScriptable> OnRemoveEffects => onRemoveEffects;
    public List<BaseEffectScriptable> OnHealthChangedEffects => onHealthChangedEffects;
    public List<BaseGemBuffObject> GemBuffObjects => gemBuffObjects;
    public Dictionary<GemMatchPriority, IMatchEffectsObject> MatchEffectsMap => matchEffectsMap;
    #endregion

    /// <summary>
    /// One-way: true for the same type or a type listed in matchesWith. Callers check both ways.
    /// </summary>
    public bool MatchWith(GemScriptableObject gem)
    {
        // Example: if A lists B in matchesWith but B lists nothing, A.MatchWith(B) is true and
        // B.MatchWith(A) is false, so a symmetric test needs both calls.
        return gem == this || matchesWith.Contains(gem);
    }
}
