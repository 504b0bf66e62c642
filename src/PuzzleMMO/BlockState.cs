/*
 * Base for the board animation states. Each state holds its own list of server actions and plays
 * them as a coroutine in OnEnter; OnExit is where a state releases what it started. The shared
 * helper splits the list into nested blocks, each handed to the state machine and awaited one at a
 * time, and runs of plain actions, handed over as one batch. The hint helpers pass only board
 * hints on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class BlockState {
        protected List<IAction> actions;
        
        public BlockState(IEnumerable<IAction> actions) {
            // The List constructor copies the sequence, so subclasses can remove items without
            // touching the caller's collection.
            this.actions = new List<IAction>(actions);
        }

        public virtual IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield break;
        }
        
        public virtual void OnExit() {
        }

        /// <summary>
        /// Walks the list from the front. A leading BlockActionList is awaited through
        /// ProcessBlock; otherwise the longest run of non-block actions goes to ProcessAction in
        /// one call. For example, [a, b, Block, c] gives ProcessAction([a, b]), then
        /// ProcessBlock(Block), then ProcessAction([c]). The block branch removes from the list
        /// that was passed in, while the other branch swaps the local reference for a new list.
        /// </summary>
        protected static IEnumerator ExecuteActions(IList<IAction> actions, BlockStateMachine stateMachine) {
            while (actions.Count > 0) {
                if (actions[0] is BlockActionList actionList) {
                    yield return stateMachine.ProcessBlock(actionList);
                    actions.RemoveAt(0);
                } else {
                    var unprocessedBlock = actions.TakeWhile(act => !(act is BlockActionList)).ToList();
                    stateMachine.ProcessAction(unprocessedBlock);
                    actions = actions.Skip(unprocessedBlock.Count).ToList();
                }
            }
        }
        
        /// <summary>
        /// Filters the list down to its BoardHint items, then yields one frame after handing them
        /// over.
        /// </summary>
        protected static IEnumerator ExecuteHints(IList<IAction> actions, BlockStateMachine stateMachine) {
            stateMachine.ProcessHints(actions.OfType<BoardHint>());
            yield return null;
        }
        
        protected static IEnumerator ExecuteHints(IList<BoardHint> actions, BlockStateMachine stateMachine) {
            stateMachine.ProcessHints(actions);
            yield return null;
        }
    }
}
