/*
 * A simple ability buff applied only on a random roll. With a level chance of 0.25, a uniform draw
 * from 0 to 1 at or below 0.25 grants the base modifiers.
 */
using JetBrains.Annotations;

using UnityEngine;

[System.Serializable]
public class CriticalAbilityBuff : SimpleAbilityBuff
{
    [SerializeField] ProgressionValueFloat percentageChance = new ProgressionValueFloat();

    public override void ApplyBuff(AbilitySimulation ability, int level, EffectModifiers modifiers)
    {
        float chance = percentageChance.GetValue(level);

        if (Random.Range(0f, 1f) <= chance)
        {
            base.ApplyBuff(ability, level, modifiers);
        }
    }
}
