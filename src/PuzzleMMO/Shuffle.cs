/*
 * Plays a board shuffle as pairwise swaps. After all visual commands finish, position updates are
 * taken two at a time, applied to the gem visuals and handed to the board in one swap call; the
 * other actions run afterwards. An odd number of updates falls back to running every action
 * through the shared helper.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class Shuffle : BlockState {
        
        public Shuffle(IEnumerable<IAction> actions) : base(actions) {
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return new WaitUntil(Boot.Instance.VisualSystem.IsDone);
            var swapActs = actions.OfType<GemActionUpdatePosition>().ToList();
            // Pairing needs an even count; for example, 3 updates skip the swap animation
            // entirely.
            if (swapActs.Count % 2 != 0) {
                yield return ExecuteActions(actions, stateMachine);
                stateMachine.PopState();
                yield break;
            }
            
            var gemPositions = new List<Vector2Int>();
            while(swapActs.Count > 0) {
                var gem1 = GemVisual.GemVisuals[swapActs[0].Id];
                var gem2 = GemVisual.GemVisuals[swapActs[1].Id];
                
                gem1.Position = swapActs[0].Position;
                gem2.Position = swapActs[1].Position;
            
                // Each pair is added after both positions are updated, second gem first. For
                // example, gem A moving to (0,0) and gem B moving to (3,1) adds (3,1), then (0,0).
                gemPositions.Add(gem2.Position);
                gemPositions.Add(gem1.Position);
                
                swapActs.RemoveAt(0);
                swapActs.RemoveAt(0);
            }
            
            blockContext.BoardVisual.SwapGemsAt(gemPositions);
            actions = actions.Except(actions.OfType<GemActionUpdatePosition>()).ToList();
            yield return ExecuteActions(actions, stateMachine);
        
            stateMachine.PopState();
        }
    }
}
