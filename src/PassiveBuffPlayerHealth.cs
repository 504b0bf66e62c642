/*
 * Dispatches a health buff for a player from a level-based value. All other overloads ignore their
 * target and modifiers and call the level-only path.
 */
using Common.Dispatcher;
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class PassiveBuffPlayerHealth : NonTargetedEffect
{
    [NotNull]
    [SerializeField]
    PlayerReference targetPlayer;
    [SerializeField]
    ProgressionValueFloat buffAmount = new ProgressionValueFloat();

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        // Unlike the heal and damage buffs, this value is truncated rather than rounded: 7.9 gives
        // 7.
        Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState, new PlayerActionBuffHealth
        {
            Id = targetPlayer.PlayerEntityId,
            HealthBuff = (int)(buffAmount.GetValue(level))
        });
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
        ApplyAbilityEffect(level);
    }

    /// <summary>
    /// Returns the raw value, so a description can show 7.9 while 7 is applied.
    /// </summary>
    public override float? GetEffectDescriptionValue(int level)
    {
        return buffAmount.GetValue(level);
    }
}
