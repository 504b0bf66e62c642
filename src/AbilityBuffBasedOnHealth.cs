/*
 * Applies the base simple buff only while the target player's ratio of current to maximum health
 * is at least the threshold. For example, 40 of 100 health passes a 0.4 threshold but fails 0.5.
 */
using System;

using JetBrains.Annotations;

using UnityEngine;

[Serializable]
public class AbilityBuffBasedOnHealth : SimpleAbilityBuff
{
    [SerializeField]
    private PlayerReference targetPlayer;

    [Range(0, 1)]
    [SerializeField]
    private float percentageHealthThreshold;

    public override void ApplyBuff(AbilitySimulation ability, int level, EffectModifiers modifiers)
    {
        if ((float)targetPlayer.CurrentHealth / (float)targetPlayer.MaxHealth >= percentageHealthThreshold)
        {
            base.ApplyBuff(ability, level, modifiers);
        }
    }
}
