/*
 * Animates gems falling into new cells. Each position update is applied to the gem's visual record
 * and kept as an old/new position pair, and the board animates all the pairs in one call. Any
 * other actions are only logged as unprocessed, and the state pops itself after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class Cascade : BlockState {

        public Cascade(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            // The Select runs inside ToList, so each gem's Position is read before it is
            // overwritten. For example, a gem at (2,5) moving to (2,3) yields the pair ((2,5),
            // (2,3)).
            var cascadeActs = actions
                .OfType<GemActionUpdatePosition>()
                .Select(gemAction => {
                    var gemPos = GemVisual.GemVisuals[gemAction.Id].Position;
                    GemVisual.GemVisuals[gemAction.Id].Position = gemAction.Position;
                    return new System.Tuple<Vector2Int, Vector2Int>(gemPos, gemAction.Position);
                })
                .ToList();
            
            blockContext.BoardVisual.Cascade(cascadeActs);
            actions = actions.Except(actions.OfType<GemActionUpdatePosition>()).ToList();
            
            if (actions.Count > 0) {
                Debug.LogWarningFormat("{0} actions are not processed", actions.Count);
            }

            yield return null;

            stateMachine.PopState();
        }
    }
}
