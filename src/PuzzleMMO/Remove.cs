/*
 * Clears highlights and the tutorial overlay, then removes the gems named by remove actions in one
 * board call. Other actions are only logged as unprocessed, and the state pops after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class Remove : BlockState {
        
        public Remove(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            var removeActs = actions.OfType<GemActionRemove>().ToList();
            // Positions come from the gem visuals, not from the actions, and are read before the
            // board removes anything.
            var removedGemPos = removeActs.Select(gem => GemVisual.GemVisuals[gem.Id].Position).ToList();
            
            blockContext.BoardVisual.UnhighlightGems();
            blockContext.BoardVisual.HideFtueContext();
            blockContext.BoardVisual.RemoveGemsAt(removedGemPos);
            
            actions = actions.Except(removeActs).ToList();
            if (actions.Count > 0) {
                Debug.LogWarningFormat("{0} actions are not processed", actions.Count);
            }
            
            yield return null;

            stateMachine.PopState();
        }
    }
}
