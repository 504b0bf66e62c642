/*
 * An ability buff whose damage, heal and mana bonuses grow linearly with how many times the
 * ability has been cast, adding to a shared modifier set along with its tags.
 */
using System;
using System.Collections.Generic;

using Sirenix.OdinInspector;
using Sirenix.Utilities;

using UnityEngine;
using JetBrains.Annotations;

[Serializable]
public class AbilityBuffBasedOnCasts : BaseAbilityBuffObject
{
    [SerializeField] ProgressionValueFloat DamageModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueFloat HealModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueInt ManaModifier = new ProgressionValueInt();
    [SerializeField] List<BuffTag> BuffTags = new List<BuffTag>();

    public override void ApplyBuff(AbilitySimulation abilitySimulation, int level, EffectModifiers modifiers)
    {
        int castTimes = abilitySimulation.NoOfTimesCast;

        float damageModifierValue = DamageModifier.GetValue(level);
        // Each bonus is the level value times the cast count. With 3 casts and a level damage
        // value of 0.1, DamageModifier rises by 0.3, and zero casts add nothing.
        modifiers.DamageModifier += castTimes * damageModifierValue;

        float healModifierValue = HealModifier.GetValue(level);
        modifiers.HealModifier += castTimes * healModifierValue;

        int manaModifierValue = ManaModifier.GetValue(level);
        modifiers.ManaModifier += castTimes * manaModifierValue;

        // Tags are appended whatever castTimes is, so they apply even before the first cast.
        modifiers.BuffTags.AddRange(BuffTags);
    }

}
