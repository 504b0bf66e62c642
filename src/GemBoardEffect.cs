/*
 * Runs one of two effect lists depending on whether the configured gem is currently on the board,
 * giving conditional follow-up effects.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class GemBoardEffect : NonTargetedEffect
{
    [NotNull] [SerializeField] GemScriptableObject gem;
    [SerializeField] List<BaseEffectScriptable> effectsOnBoard = new List<BaseEffectScriptable>();
    [SerializeField] List<BaseEffectScriptable> effectsNotOnBoard = new List<BaseEffectScriptable>();

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        // Presence is checked once per call, so the whole chosen list runs even if an earlier
        // effect in it changes the board.
        TriggerEffect(Board.HasGemOnBoard(gem) ? effectsOnBoard : effectsNotOnBoard, level);
    }

    private static void TriggerEffect(List<BaseEffectScriptable> effectList, int level)
    {
        foreach (BaseEffectScriptable gemEffect in effectList)
        {
            // Effects that need a target are skipped because only the level is available here, and
            // modifiers are not passed on.
            if (!gemEffect.RequiresTarget())
            {
                gemEffect.ApplyAbilityEffect(level);
            }
        }
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }
}
