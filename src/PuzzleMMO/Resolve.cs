/*
 * Clears gem highlights, cell highlights and the tutorial overlay, then runs the block's actions
 * and pops.
 */
using System.Collections;
using System.Collections.Generic;

namespace PuzzleMMO {
    public class Resolve : BlockState {
        
        public Resolve(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            blockContext.BoardVisual.UnhighlightGems();
            blockContext.BoardVisual.UnHighlight();
            blockContext.BoardVisual.HideFtueContext();
            yield return ExecuteActions(actions, stateMachine);
            
            stateMachine.PopState();
        }
    }
}
