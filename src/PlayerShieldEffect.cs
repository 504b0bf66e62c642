/*
 * Adds a level-based amount of shield to a player and dispatches both the increment and the
 * resulting total. All four entry points ignore their target and modifiers.
 */
using Common.Dispatcher;
using JetBrains.Annotations;
using System;
using UnityEngine;

[Serializable]
public class PlayerShieldEffect : NonTargetedEffect
{
    [SerializeField]
    private ProgressionValueFloat shield = new ProgressionValueFloat();
    [NotNull]
    [SerializeField]
    PlayerReference player;

    public ProgressionValueFloat Shield => shield;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level);
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
        ApplyEffect(level);
    }

    private void ApplyEffect(int level)
    {
        // The level value is truncated to an int. For example, 4.8 shield on top of a current 10
        // gives an increment of 4 and a total of 14.
        var incrementInShield = (int)Shield.GetValue(level);
        // The total is computed from the player's shield at the moment of the call.
        var finalShieldValue = player.Shield + incrementInShield;
        Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState, new PlayerActionGiveShield
        {
            Id = player.PlayerEntityId,
            ShieldIncrement = incrementInShield,
            Shield = finalShieldValue
        });
    }
}
