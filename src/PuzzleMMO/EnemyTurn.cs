/*
 * Plays the enemy's turn. It runs the block's actions, then dims the board and waits if emotes are
 * still playing. It then shows the board hints from the same block, waits for emotes again and
 * resets the phase and hint visuals before popping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleMMO {
    public class EnemyTurn : BlockState {
        public EnemyTurn(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
            if (actions.Count > 0) {
                yield return ExecuteActions(actions, stateMachine);
                // The board is dimmed only when the emote lane is still busy after the actions
                // have run.
                if (!Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes)) {
                    yield return blockContext.BoardVisual.DoDim();
                    yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
                }
            }

            // Hints are filtered from this state's list after ExecuteActions has run over it, and
            // ExecuteHints runs even when no hints are present.
            yield return ExecuteHints(actions, stateMachine);            
            yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
            blockContext.BoardVisual.ResetPhase();
            blockContext.BoardVisual.ResetHints();
            
            stateMachine.PopState();
        }
    }
}
