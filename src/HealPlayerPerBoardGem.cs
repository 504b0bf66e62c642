/*
 * Heals a player by an amount that scales with how many gems of the listed kinds are on the board,
 * and dispatches a heal action to the player entity state. Every entry point calls one private
 * method and passes a position when it has one.
 */
using Common.Dispatcher;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HealPlayerPerBoardGem : NonTargetedEffect
{
    [SerializeField]
    private ProgressionValueFloat healPerGem = new ProgressionValueFloat();
    [NotNull]
    [SerializeField]
    PlayerReference fromPlayer;
    [NotNull]
    [SerializeField]
    PlayerReference player;
    [NotNull]
    [SerializeField]
    private List<GemScriptableObject> gemList = new List<GemScriptableObject>();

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
        ApplyEffect(level, position);
    }

    void ApplyEffect(int level, Vector2Int? position, EffectModifiers modifiers = null)
    {
        var noOfGemsInBoard = 0;
        foreach (var gemScriptableObject in gemList)
        {
            // Counts are summed per listed gem type, so a type listed twice is counted twice.
            noOfGemsInBoard += Boot.Instance.GameStore.NoOfGemsInBoard(gemScriptableObject);
        }

        var healModifier = modifiers?.HealModifier ?? 0;
        // When a source player is set, its bonus heal replaces the modifier's heal bonus rather
        // than adding to it.
        if (fromPlayer)
        {
            healModifier = fromPlayer.BonusHeal;
        }

        int multiplier = modifiers?.Multiplier ?? 1;
        // Example: 2.5 heal per gem with 4 gems and a bonus of 3 gives 13 after the int cast, and
        // a multiplier of 2 then gives 26. The cast truncates before the multiplier is applied.
        var action = new PlayerActionHeal()
        {
            Id = player.PlayerEntityId,
            Heal = (int)(healPerGem.GetValue(level) * noOfGemsInBoard + healModifier) * multiplier,
            Position = position
        };
        action.BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>();
        Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState, action);
    }
}
