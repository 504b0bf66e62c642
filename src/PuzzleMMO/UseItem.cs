/*
 * Plays an item use. It waits for emotes, dims the board through an event and lets the source
 * player's visual play the item. It then runs the remaining actions, waits for both health lanes
 * and undims before popping.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class UseItem : BlockState {
        public UseItem(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));
            
            blockContext.VisualController.GameEventBoardDim.Raise();
            var itemUseAction = actions.OfType<ItemUseAction>().FirstOrDefault();
            // The item visual is skipped when the block has no use action or when its source
            // player id is blank.
            if (itemUseAction != null && !string.IsNullOrWhiteSpace(itemUseAction.SourcePlayerId)) {
                PlayerEntityState.PlayerVisualEntities[itemUseAction.SourcePlayerId].UseItem(itemUseAction);
            }

            // The use action is taken out of the list so that ExecuteActions does not pass it on a
            // second time.
            actions.Remove(itemUseAction);
            yield return ExecuteActions(actions, stateMachine);
            yield return new WaitUntil(() => Boot.Instance.VisualSystem
                .IsLaneDone(CommandPlayback.Lane.HealthEnemy | CommandPlayback.Lane.HealthPlayer));
            blockContext.VisualController.GameEventBoardUndim.Raise();
            stateMachine.PopState();
        }
    }
}
