/*
 * Plays the friendly passive phase. It clears gem highlights; when the block has actions, it waits
 * for emotes, plays the phase intro, runs the actions, waits for emotes again and resets the
 * phase. The board is undimmed whether or not there were actions, then the state pops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleMMO {
    public class PlayerPassive : BlockState {
        public PlayerPassive(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            blockContext.BoardVisual.UnhighlightGems();
            
            if(actions.Count > 0) {
                yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
                yield return blockContext.BoardVisual.DoFriendlyPassivePhase();
                yield return ExecuteActions(actions, stateMachine);
                yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
                blockContext.BoardVisual.ResetPhase();
            }

            yield return blockContext.BoardVisual.DoUndim();
            stateMachine.PopState();
        }
    }
}
