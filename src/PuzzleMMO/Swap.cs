/*
 * Plays a gem swap and everything that follows from it. Position updates are handled first. With
 * at most two, the two gem visuals take their new positions and the board animates the swap. With
 * more, the board plays an invalid-swap animation and the gem records stay unchanged. The rest of
 * the list is then walked for nested blocks, each pushed as a state of the matching kind and
 * yielded on before the next is read, so one swap can chain matches, removals, cascades, enemy
 * turns and an end of game in list order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class Swap : BlockState {
        
        public Swap(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            // The first two updates are treated as the swapped pair.
            var swapActs = actions.OfType<GemActionUpdatePosition>().ToList();
            if (swapActs.Count > 0) {
                var gem1 = GemVisual.GemVisuals[swapActs[0].Id];
                var gem2 = GemVisual.GemVisuals[swapActs[1].Id];
                // For example, 2 updates take the swap branch, while 3 or more take the invalid
                // branch, which animates between the first two target positions.
                if(swapActs.Count <= 2) {
                    gem1.Position = swapActs[0].Position;
                    gem2.Position = swapActs[1].Position;
                    blockContext.BoardVisual.UnhighlightGems();
                    blockContext.BoardVisual.HideFtueContext();
                    // The second target position is passed first.
                    blockContext.BoardVisual.SwapGemsAt(swapActs[1].Position, swapActs[0].Position);
                } else {
                    blockContext.BoardVisual.InvalidSwapAt(swapActs[1].Position, swapActs[0].Position);
                }

                // The update actions are removed so the loop below sees only what remains.
                actions = actions.Except(swapActs).ToList();
            }

            // Each pass drops one leading non-block entry; if anything is left, it treats the new
            // head as a block, pushes its state and removes it. For example, [Block(Match),
            // Block(Cascade)] pushes Match, then Cascade.
            while (actions.Count > 0) {
                if (!(actions[0] is BlockActionList)) {
                    actions.RemoveAt(0);
                } 
                
                if (actions.Count > 0) {
                    var actionBlock = (BlockActionList)actions[0];
                    var blockActions = actionBlock.Actions;
                
                    // Each block type maps to its own state class, and types with no case here are
                    // logged and skipped.
                    switch (actionBlock.ActionType) {
                        case BlockActionType.Match:
                            // The push is yielded on before this block is removed and the next one
                            // is read.
                            yield return stateMachine.PushState(new Match(blockActions));
                            break;
                        case BlockActionType.Remove:
                            yield return stateMachine.PushState(new Remove(blockActions));
                            break;
                        case BlockActionType.Cascade:
                            yield return stateMachine.PushState(new Cascade(blockActions));
                            break;
                        case BlockActionType.Generate:
                            yield return stateMachine.PushState(new Generate(blockActions));
                            break;
                        case BlockActionType.EnemyTurn:
                            yield return stateMachine.PushState(new EnemyTurn(blockActions));
                            break;
                        case BlockActionType.EnemyPassive:
                            yield return stateMachine.PushState(new EnemyPassive(blockActions));
                            break;
                        case BlockActionType.Combine:
                            yield return stateMachine.PushState(new Combine(blockActions));
                            break;
                        case BlockActionType.CheckDeadlock:
                            yield return stateMachine.PushState(new Deadlock(blockActions));
                            break;
                        case BlockActionType.EndGame:
                            yield return stateMachine.PushState(new EndGame(blockActions));
                            break;
                        case BlockActionType.PlayerPassive:
                            yield return stateMachine.PushState(new PlayerPassive(blockActions));
                            break;
                        case BlockActionType.Idle:
                            yield return stateMachine.PushState(new Idle(blockActions));
                            break;
                        case BlockActionType.Resolve:
                            yield return stateMachine.PushState(new Resolve(blockActions));
                            break;
                        case BlockActionType.SwitchEnemy:
                            yield return stateMachine.PushState(new SwitchEnemy(blockActions));
                            break;
                        default:
                            Debug.LogErrorFormat("Action of type {0} is not processed", actionBlock.ActionType);
                            break;
                    }

                    // Removes the block just handled, whether or not its type had a case.
                    actions.RemoveAt(0);
                }
            }
        }
    }
}
