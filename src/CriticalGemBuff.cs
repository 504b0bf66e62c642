/*
 * Applies the SimpleGemBuff bonuses only when a random roll succeeds.
 */
using System;
using UnityEngine;

[Serializable]
public class CriticalGemBuff : SimpleGemBuff
{
    [SerializeField] ProgressionValueFloat percentageChance = new ProgressionValueFloat();

    public override void ApplyBuff(GemScriptableObject gemScriptableObject, int level, EffectModifiers modifier)
    {
        float criticalChance = percentageChance.GetValue(level);
        // The chance is read as a fraction, so a value of 0.25 passes when the roll in [0, 1] is
        // at most 0.25.
        if (UnityEngine.Random.Range(0f, 1f) <= criticalChance)
        {
            base.ApplyBuff(gemScriptableObject, level, modifier);
        }
    }
}
