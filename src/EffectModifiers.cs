/*
 * Accumulates heal, damage and mana modifiers, a multiplier and buff tags. Add merges another set
 * into this one, and Reset restores the values the constructor sets.
 */
using System.Collections.Generic;

using Sirenix.Utilities;

public class EffectModifiers
{
    public float HealModifier;
    public float DamageModifier;
    public int ManaModifier;
    public int Multiplier;
    public HashSet<BuffTag> BuffTags = new HashSet<BuffTag>();


    public EffectModifiers()
    {
        HealModifier = 0;
        DamageModifier = 0;
        ManaModifier = 0;
        Multiplier = 1;
    }

    /// <summary>
    /// Adds the additive fields, multiplies Multiplier and unions the tags into this instance, then
    /// returns it; multipliers 2 and 3 give 6, and damage 0.1 plus 0.2 gives 0.3.
    /// </summary>
    public EffectModifiers Add(EffectModifiers modifiers)
    {
        HealModifier += modifiers.HealModifier;
        DamageModifier += modifiers.DamageModifier;
        ManaModifier += modifiers.ManaModifier;
        Multiplier *= modifiers.Multiplier;
        BuffTags.AddRange(modifiers.BuffTags);
        return this;
    }

    public void Reset()
    {
        HealModifier = 0;
        DamageModifier = 0;
        ManaModifier = 0;
        Multiplier = 1;
        BuffTags.Clear();
    }
}
