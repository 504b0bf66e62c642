/*
 * Scales per-level damage, heal and mana bonuses by how many counted gems are on the board, and
 * applies them only to gems in buffableGems. The bonuses are added to the passed modifiers rather
 * than replacing them.
 */
using System;
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

[Serializable]
public class GemBuffPerGemInBoard : BaseGemBuffObject
{
    [SerializeField] List<GemScriptableObject> buffableGems = new List<GemScriptableObject>();
    [SerializeField] ProgressionValueFloat DamageModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueFloat HealModifier = new ProgressionValueFloat();
    [SerializeField] ProgressionValueInt ManaModifier = new ProgressionValueInt();
    [SerializeField] List<GemScriptableObject> gemsThatCanBuff = new List<GemScriptableObject>();
    [SerializeField] List<BuffTag> buffTags = new List<BuffTag>();

    [SerializeField] private bool useListOfEnemyGems;

    public override bool CanBuffGem(GemScriptableObject gemScriptableObject)
    {
        return buffableGems.Contains(gemScriptableObject);
    }

    public override void ApplyBuff(GemScriptableObject gemScript, int level, EffectModifiers modifier)
    {
        if (CanBuffGem(gemScript))
        {
            var count = 0;

            // Counts either the board's enemy gem list or gemsThatCanBuff, and a script listed
            // twice is counted twice.
            foreach (var gemScriptableObject in (useListOfEnemyGems)
                ? Boot.Instance.GameStore.BoardConfig.EnemyGems
                : gemsThatCanBuff)
            {
                count += Boot.Instance.GameStore.NoOfGemsInBoard(gemScriptableObject);
            }

            var DamageValue = DamageModifier.GetValue(level);
            // Each bonus is the count times the level value, so 3 counted gems with a damage value
            // of 0.5 add 1.5.
            modifier.DamageModifier += count * DamageValue;

            var HealValue = HealModifier.GetValue(level);
            modifier.HealModifier += count * HealValue;

            var ManaValue = ManaModifier.GetValue(level);
            modifier.ManaModifier += count * ManaValue;

            // Tags are still added when the count is 0 and the bonuses are therefore zero.
            modifier.BuffTags.AddRange(buffTags);
        }
    }
}
