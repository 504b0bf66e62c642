/*
 * Dispatches a heal buff for a player, using a level-based value rounded to a whole number. Every
 * other overload ignores its target and modifiers and runs the level-only path.
 */
using Common.Dispatcher;
using System;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class PassiveBuffPlayerHeal : NonTargetedEffect
{
    [NotNull]
    [SerializeField]
    PlayerReference targetPlayer;
    [SerializeField]
    ProgressionValueFloat buffAmount;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        // Rounding is half away from zero: 1.5 gives 2 and 1.4 gives 1.
        Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState, new PlayerActionBuffHeal
        {
            Id = targetPlayer.PlayerEntityId,
            HealBuff = (int)Math.Round(buffAmount.GetValue(level), MidpointRounding.AwayFromZero)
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
    /// Matches the dispatched value, so the description and the applied buff agree.
    /// </summary>
    public override float? GetEffectDescriptionValue(int level)
    {
        return (int)Math.Round(buffAmount.GetValue(level), MidpointRounding.AwayFromZero);
    }
}
