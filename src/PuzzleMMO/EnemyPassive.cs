/*
 * Plays the enemy's passive phase. Once emotes finish, it shows the hints deferred on the shared
 * BlockContext and resets the hint visuals. If the block has actions, it plays the phase intro,
 * applies damage to the player first and the other actions after, and waits for status-effect
 * animations. It pops itself and then waits for emotes once more.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class EnemyPassive : BlockState {
        public EnemyPassive(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
            // DeferredHints is copied into a new list before it is handed to the state machine.
            yield return ExecuteHints(new List<BoardHint>(blockContext.DeferredHints), stateMachine);
            yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
            blockContext.BoardVisual.ResetHints();

            if(actions.Count > 0) {
                yield return blockContext.BoardVisual.DoSetEnemyPassive();
                // Damage to the player plays before everything else, wherever it sits in the
                // block. For example, [x, damage, y] plays damage, then x and y.
                var playerActionTakeDamages = new List<IAction>(actions.OfType<PlayerActionTakeDamage>());
                yield return ExecuteActions(playerActionTakeDamages, stateMachine);
                // Except returns distinct items, so duplicate entries among the remaining actions
                // are also collapsed.
                actions = actions.Except(playerActionTakeDamages).ToList();
                yield return ExecuteActions(actions, stateMachine);
                yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.StatusEffect));
            }

            stateMachine.PopState();
            yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
        }
    }
}
