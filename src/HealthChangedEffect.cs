/*
 * Runs a list of follow-up effects on a gem whose health is at or below a set threshold. Only the
 * gem overload acts. The position overload looks up the gem at that cell and delegates to it, and
 * the level-only and position-effect overloads do nothing.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HealthChangedEffect : TargetedEffect
{
    [SerializeField] private int healthToTriggerAt;
    [NotNull][SerializeField] private List<BaseEffectScriptable> triggeredEffects = new List<BaseEffectScriptable>();
    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        // An empty cell yields null, and then nothing is triggered.
        var gemSim = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
        if (gemSim != null)
        {
            ApplyAbilityEffect(gemSim, level);
        }
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        if (gemSimulation.GemHealth <= healthToTriggerAt)
        {
            foreach (var baseEffect in triggeredEffects)
            {
                // Targeted effects receive the gem, while untargeted ones run with the level only.
                // Modifiers are not passed on.
                if (baseEffect.RequiresTarget())
                {
                    baseEffect.ApplyAbilityEffect(gemSimulation, level);
                }
                else
                {
                    baseEffect.ApplyAbilityEffect(level);
                }
            }
        }
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }

    public override bool IsValidTarget(Vector2Int position)
    {
        return true;
    }
}
