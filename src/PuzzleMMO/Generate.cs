/*
 * Runs the generate block's actions, including nested blocks, through the shared helper, then pops
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleMMO {
    public class Generate : BlockState {
        
        public Generate(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return ExecuteActions(actions, stateMachine);
            
            stateMachine.PopState();
        }
    }
}
