/*
 * Adds per-level damage, heal and mana bonuses and tags to a listed gem's modifiers, but only
 * while the target player's health ratio is at or above a threshold.
 */
using System;
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

public class GemBuffBasedOnHealth : BaseGemBuffObject
{
    [SerializeField] List<GemScriptableObject> buffableGems = new List<GemScriptableObject>();
    [SerializeField] ProgressionValueFloat DamageModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueFloat HealModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueInt ManaModifier = new ProgressionValueInt();
    [SerializeField] List<BuffTag> buffTags = new List<BuffTag>();

    [SerializeField] PlayerReference targetPlayer;
    [SerializeField] [Range(0, 1)] float percentageHealthThreshold;

    public override bool CanBuffGem(GemScriptableObject gemScriptableObject)
    {
        return buffableGems.Contains(gemScriptableObject);
    }

    public override void ApplyBuff(GemScriptableObject gemScriptableObject, int level, EffectModifiers modifier)
    {
        // ApplyBuff repeats the CanBuffGem check, so unlisted gems gain nothing even when a caller
        // skips it.
        if (CanBuffGem(gemScriptableObject))
        {
            // The float cast keeps the ratio fractional: 60 of 100 health gives 0.6, which passes
            // a threshold of 0.5, while 30 of 100 does not.
            if (((float) targetPlayer.CurrentHealth / targetPlayer.MaxHealth) >=
                percentageHealthThreshold)
            {
                modifier.HealModifier += HealModifier.GetValue(level);
                modifier.ManaModifier += ManaModifier.GetValue(level);
                modifier.DamageModifier += DamageModifier.GetValue(level);
                modifier.BuffTags.AddRange(buffTags);
            }
        }
    }
}
