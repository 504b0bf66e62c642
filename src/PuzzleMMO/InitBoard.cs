/*
 * Builds the opening board. It undims, creates a gem visual for each create action whose gem asset
 * resolves, and hands all of them to the board at once. It then runs the remaining actions and
 * pops.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class InitBoard : BlockState {
        public InitBoard(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return blockContext.BoardVisual.DoUndim();
            IList<GemActionCreate> createActions = actions.OfType<GemActionCreate>().ToList();
            var gems = new List<GemVisual>();
            foreach (var gemAction in createActions) {
                var s = BlockContext.GetGemScriptableObjectFromGuid(gemAction.GemScript);
                // A gem whose asset does not resolve is logged and skipped, so its cell is missing
                // from the list given to InitBoard.
                if (s != null) {
                    var gemVisual = GemVisual.CreateGem(gemAction.Id, s, gemAction.Level, gemAction.Position);
                    gems.Add(gemVisual);
                } else {
                    Debug.LogErrorFormat("Please add gem {0} in board config", gemAction.GemScript);
                }
            }
            blockContext.BoardVisual.InitBoard(gems);

            // Create actions are removed so that ExecuteActions does not process them a second
            // time.
            actions = actions.Except(createActions).ToList();
            yield return ExecuteActions(actions, stateMachine);
            
            stateMachine.PopState();
        }
    }
}
