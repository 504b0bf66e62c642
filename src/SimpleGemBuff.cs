/*
 * Adds fixed per-level damage, heal and mana bonuses and tags to the modifiers of gems in
 * buffableGems. The values are added to whatever earlier buffs left, so several buffs stack.
 */
using System;
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

public class SimpleGemBuff : BaseGemBuffObject
{
    [SerializeField] List<GemScriptableObject> buffableGems = new List<GemScriptableObject>();
    [SerializeField] ProgressionValueFloat DamageModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueFloat HealModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueInt ManaModifier = new ProgressionValueInt();
    [SerializeField] List<BuffTag> buffTags = new List<BuffTag>();

    public override bool CanBuffGem(GemScriptableObject gemScriptableObject)
    {
        return buffableGems.Contains(gemScriptableObject);
    }

    public override void ApplyBuff(GemScriptableObject gemScriptableObject, int level, EffectModifiers modifier)
    {
        // This check inside ApplyBuff leaves unlisted gems untouched even if a caller skips
        // CanBuffGem, and CriticalGemBuff reaches this path after its roll.
        if (CanBuffGem(gemScriptableObject))
        {
            modifier.HealModifier += HealModifier.GetValue(level);
            modifier.ManaModifier += ManaModifier.GetValue(level);
            modifier.DamageModifier += DamageModifier.GetValue(level);
            modifier.BuffTags.AddRange(buffTags);
        }
    }
}
