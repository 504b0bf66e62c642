/*
 * Runs the combine block's actions, including nested blocks, through the shared helper, then pops
 * itself.
 */
using System.Collections;
using System.Collections.Generic;

namespace PuzzleMMO {
    public class Combine : BlockState {
        
        public Combine(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return ExecuteActions(actions, stateMachine);
            
            stateMachine.PopState();
        }
    }
}
