/*
 * Runs the deadlock-check block's actions, including nested blocks, through the shared helper,
 * then pops itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleMMO {
    public class Deadlock : BlockState {
        
        public Deadlock(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return ExecuteActions(actions, stateMachine);
            
            stateMachine.PopState();
        }
    }
}
