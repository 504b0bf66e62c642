/*
 * Serializable base for ability effects, held in asset lists such as AbilityScriptableObject's
 * effect lists. Subclasses implement the effect in three ways: with no target, at a board
 * position, or against a gem simulation. They also implement a position effect and the target
 * checks, and each call passes in the level and optional modifiers. Name and description text are
 * looked up from localization IDs on every read, and three flags expose the text-hiding and
 * player-level override settings.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public abstract class BaseEffectScriptable
{
    #region Warner error suppressions

    // ReSharper disable UnusedMember.Local

    #endregion

    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    [SerializeField]
    private string localizedGemEffectNameId;

    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    [SerializeField]
    private string localizedGemEffectDescriptionId;

    [SerializeField] private bool isHideTextDuringFtue = default;
    [SerializeField] private bool isHideText = default;
    [SerializeField] private bool overrideWithPlayerLevel = default;
    
    #region Warner error suppression
    // ReSharper restore UnusedMember.Local
    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    #endregion
    [ShowInInspector, ReadOnly]
    public string GemEffectName => Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedGemEffectNameId);
    [ShowInInspector, ReadOnly]
    public string GemEffectDescription => Singleton<LocalizationManager>.Instance.GetLocalizedText(
        localizedGemEffectDescriptionId);

    #region property
    public bool IsHideTextDuringFtue => isHideTextDuringFtue;
    public bool IsHideText => isHideText;
    public bool OverrideWithPlayerLevel => overrideWithPlayerLevel;
    #endregion
    #region abstract functions
    /// <summary>
    /// modifiers defaults to null in all three overloads, so implementations receive null whenever
    /// a caller leaves it out.
    /// </summary>
    public abstract void ApplyAbilityEffect(int level, EffectModifiers modifiers = null);
    public abstract void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null);
    public abstract void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null);
    public abstract void ApplyPositionEffect(Vector2Int position, int level);
    public abstract bool RequiresTarget();
    public abstract bool IsValidTarget(Vector2Int position);
    #endregion
    #region virtual functions
    /// <summary>
    /// Both Initialize overloads are empty hooks here; subclasses that need the simulation or the
    /// player ID override them.
    /// </summary>
    public virtual void Initialize(IGemSimulation gemSimulation, int level) { }
    public virtual void Initialize(string playerId, int level) { }
    /// <summary>
    /// The default null means the effect supplies no numeric value for its description.
    /// </summary>
    public virtual float? GetEffectDescriptionValue(int level)
    {
        return null;
    }

    /// <summary>
    /// The base always reports true; overrides decide when an effect counts as not effective.
    /// </summary>
    public virtual bool IsEffective()
    {
        return true;
    }
    #endregion
}
