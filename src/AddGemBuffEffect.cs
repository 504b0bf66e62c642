/*
 * When applied, appends a GemBuff wrapping its buff definition and the level to the game store
 * player's gem buff list. The position and gem overloads ignore their target and do the same.
 */
using System;

using JetBrains.Annotations;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.EventSystems;

[Serializable]
public class AddGemBuffEffect : NonTargetedEffect
{
    [SerializeField] private BaseGemBuffObject gemBuffObject;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        // The player comes from the global game store, not from the target, so the buff goes to
        // that player whichever cell triggered it.
        Boot.Instance.GameStore.Player.GemBuffs.Add(new GemBuff(gemBuffObject, level));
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
    { }
}
