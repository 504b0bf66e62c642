/*
 * A level-scaled buff that adds fixed damage, heal and mana values for its level into the shared
 * modifiers and appends its tags, without reading the ability simulation. The health and critical
 * buffs call it only when their own condition holds.
 */
using System;
using System.Collections.Generic;

using Sirenix.OdinInspector;
using Sirenix.Utilities;

using UnityEngine;
using JetBrains.Annotations;

[Serializable]
public class SimpleAbilityBuff : BaseAbilityBuffObject
{
    [SerializeField] ProgressionValueFloat DamageModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueFloat HealModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueInt ManaModifier = new ProgressionValueInt();
    [SerializeField] List<BuffTag> BuffTags = new List<BuffTag>();

    public override void ApplyBuff(AbilitySimulation abilitySimulation, int level, EffectModifiers modifiers)
    {
        // Values accumulate with +=, so several buffs on one modifier set stack additively: two
        // buffs of 0.1 damage give 0.2.
        modifiers.HealModifier += HealModifier.GetValue(level);
        modifiers.ManaModifier += ManaModifier.GetValue(level);
        modifiers.DamageModifier += DamageModifier.GetValue(level);

        modifiers.BuffTags.AddRange(BuffTags);
    }
}
