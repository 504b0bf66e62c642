/*
 * Heals the referenced player by dispatching a heal action whose amount combines the level's
 * power, a bonus and a multiplier; the overloads differ only in the position they report.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class HealPlayerEffect : NonTargetedEffect
{
    [SerializeField] private ProgressionValueFloat effectPower = new ProgressionValueFloat();
    [NotNull] [SerializeField] private PlayerReference fromPlayer;
    [NotNull] [SerializeField] private PlayerReference player;

    public ProgressionValueFloat EffectPower => effectPower;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level, null, modifiers);
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level, position, modifiers);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level, gemSimulation.Position, modifiers);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
        // Position effects pass no modifiers, so the bonus comes only from fromPlayer and the
        // multiplier is 1.
        ApplyEffect(level, position);
    }

    private void ApplyEffect(int level, Vector2Int? position, EffectModifiers modifiers = null)
    {
        var fromBonus = modifiers != null ? modifiers.HealModifier : 0;

        // A configured fromPlayer replaces the modifier's heal bonus with its own BonusHeal
        // instead of adding to it.
        if (fromPlayer != null)
        {
            fromBonus = fromPlayer.BonusHeal;
        }

        var multiplier = modifiers != null ? modifiers.Multiplier : 1;

        // The sum is truncated to an int before multiplying, so power 10.7 plus bonus 2 gives 12,
        // and a multiplier of 2 heals 24.
        Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState,
            new PlayerActionHeal
            {
                Id = player.PlayerEntityId,
                Heal = ((int) (effectPower.GetValue(level) + fromBonus)) * multiplier,
                Position = position,
                BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>()
            });
    }
}
