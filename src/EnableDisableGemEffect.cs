/*
 * Sets the enabled flag of each listed gem script by dispatching one update per script to the gem
 * simulation state, keyed by the script's Guid.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using SRF;
using UnityEngine;

[Serializable]
public class EnableDisableGemEffect : NonTargetedEffect
{
    [NotNull] [SerializeField] List<GemScriptableObject> gemScripts = new List<GemScriptableObject>();
    [SerializeField] private bool enabled;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        // An empty list dispatches nothing, and a script listed twice is dispatched twice with the
        // same flag.
        foreach (GemScriptableObject script in gemScripts)
        {
            Dispatcher.Dispatch(Boot.Instance.GameStore.gemSimulationState,
                new GemActionScriptUpdateEnable
                    {GemScriptId = script.Guid, IsEnabled = enabled});
        }
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        // The position and gem arguments are ignored, so every route leads to the same dispatch
        // loop.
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
