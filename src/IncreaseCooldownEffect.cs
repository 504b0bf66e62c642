/*
 * Lowers the current turn value of every ability a player has by a level-based number of turns.
 * All four entry points ignore their target and modifiers and call the same private method.
 */
using Common.Dispatcher;
using JetBrains.Annotations;
using System;
using UnityEngine;

[Serializable]
public class IncreaseCooldownEffect : NonTargetedEffect
{
    [NotNull]
    [SerializeField]
    PlayerReference player;
    [SerializeField]
    private ProgressionValueInt noOfTurns = new ProgressionValueInt();

    public ProgressionValueInt NoOfTurns => noOfTurns;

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
        foreach (var playerAbility in player.Abilities)
        {
            // One set-turn action is dispatched per ability. For example, current turn 5 with 2
            // turns at this level sets turn 3. No lower bound is applied here.
            Dispatcher.Dispatch(Boot.Instance.GameStore.playerAbilityState, new PlayerAbilityActionSetTurn()
            {
                Id = playerAbility.Id,
                Turn = playerAbility.CurrentTurn - noOfTurns.GetValue(level)
            });
        }
    }
}
