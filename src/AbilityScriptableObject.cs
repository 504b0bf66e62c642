/*
 * Asset describing one ability: which effects it runs, whether it is passive or uses up a turn,
 * its mana type and cost, its icons, and its timeline, projectile and level progression settings.
 * Nearly every setting is a serialized private field read through a getter-only property. The
 * exceptions are the public autoCastOnManaFull flag, the two public localization IDs and the
 * runtime Level, whose setter raises OnLevelChanged. The name and description text are fetched
 * from the localization manager on every read and are not cached.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using Sirenix.OdinInspector;
using Sirenix.Utilities;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Timeline;

[CreateAssetMenu(menuName = "Ability/Ability")]
public class AbilityScriptableObject : SerializedScriptableObject
{
    /// <summary>
    /// Both getters return the live serialized lists, so a caller that adds or removes entries
    /// changes the asset's own lists.
    /// </summary>
    public List<BaseEffectScriptable> EffectScriptable => effectScriptable;
    public List<BaseEffectScriptable> EffectPerMoveScripts => effectPerMoveScripts;
    [SerializeField] private List<BaseEffectScriptable> effectScriptable = new List<BaseEffectScriptable>();
    [SerializeField] private List<BaseEffectScriptable> effectPerMoveScripts = new List<BaseEffectScriptable>();
    [SerializeField] private bool consumesTurn;
    [SerializeField] private bool isPassive;
    public bool autoCastOnManaFull;
    [SerializeField] private ManaScriptableObject mana;
    [SerializeField] private int cost;
    /// <summary>
    /// FormerlySerializedAs lets assets saved with a manaIcon field load that value into skillIcon.
    /// </summary>
    [FormerlySerializedAs("manaIcon")]
    [SerializeField] private Sprite skillIcon;
    [SerializeField] private Sprite icon;
    /// <summary>
    /// Unlike the configured fields, this one has no SerializeField, and it is only changed through
    /// the Level property.
    /// </summary>
    private int level;
    [SerializeField, HideInInspector] private string guid;
    /// <summary>
    /// The ValueDropdown attributes below refer to this member by name to get their choices, so
    /// renaming it breaks those dropdowns.
    /// </summary>
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [Sirenix.OdinInspector.ReadOnly, ShowInInspector]
    public string AbilityName => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedAbilityNameID);

    [Sirenix.OdinInspector.ReadOnly, ShowInInspector]
    public string AbilityDescription =>  Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedAbilityDescriptionID);
    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    public string LocalizedAbilityNameID;
    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    public string LocalizedAbilityDescriptionID;
    [SerializeField] private ProgressionValueInt levelProgression;
    [SerializeField] private TimelineAsset boardCastTimelineAsset;
    [SerializeField] private ProgressionValueInt power;
    [SerializeField] private bool playCastAnimation;
    [SerializeField] private bool blocksBoard = false;
    [SerializeField, AssetsOnly] private GameObject projectilePrefab;
    [SerializeField] private bool isSingleProjectile;
    [SerializeField] private bool showAbility = true;
    [SerializeField] bool isEnrageAbility;

    public UnityEventInt OnLevelChanged { get; } = new UnityEventInt();

    #region property
    public bool ConsumesTurn => consumesTurn;
    public bool IsPassive => isPassive;
    public ManaScriptableObject Mana => mana;
    public int Cost => cost;
    public Sprite SkillIcon => skillIcon;
    public Sprite Icon => icon;
    public int Level
    {
        get => level;
        // OnLevelChanged fires on every assignment, even when the value does not change; setting 2
        // twice invokes the listeners twice with 2.
        set
        {
            level = value;
            OnLevelChanged.Invoke(level);
        }
    }
    public string Guid => guid;
    public ProgressionValueInt LevelProgression => levelProgression;
    public TimelineAsset BoardCastTimelineAsset => boardCastTimelineAsset;
    public ProgressionValueInt Power => power;
    public bool PlayCastAnimation => playCastAnimation;
    public bool BlocksBoard => blocksBoard;
    public GameObject ProjectilePrefab => projectilePrefab;
    public bool IsSingleProjectile => isSingleProjectile;
    public bool ShowAbility => showAbility;
    public bool IsEnrageAbility => isEnrageAbility;
    #endregion
}
