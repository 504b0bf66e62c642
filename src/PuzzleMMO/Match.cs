/*
 * Runs a match block's actions. When the block includes board hints, it shows them between two
 * waits for the emote lane, then pops.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class Match : BlockState {
        
        public Match(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return ExecuteActions(actions, stateMachine);
            
            // The hint check reads this state's list after ExecuteActions has run over it.
            if(actions.OfType<BoardHint>().Any()) {
                yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
                yield return ExecuteHints(actions, stateMachine);
                yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
            }

            stateMachine.PopState();
        }
    }
}
