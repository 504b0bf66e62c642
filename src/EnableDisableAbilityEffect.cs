/*
 * Switches one ability on or off by dispatching an enable update, keyed by the ability script's
 * Guid, to the ability simulation state.
 */
using System;
using JetBrains.Annotations;
using SRF;
using UnityEngine;

[Serializable]
public class EnableDisableAbilityEffect : NonTargetedEffect

{
    [NotNull] [SerializeField] AbilityScriptableObject abilityScript;
    [SerializeField] bool enabled;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        Dispatcher.Dispatch(Boot.Instance.GameStore.abilitySimulationState,
            new AbilityActionScriptUpdateEnabled {AbilityScriptId = abilityScript.Guid, IsEnabled = enabled});
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        // The position and gem overloads ignore their arguments and fall back to the level-only
        // path, while ApplyPositionEffect does nothing.
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }

}
