/*
 * Plays a cast. It clears gem highlights and the tutorial overlay and waits for the emote lane to
 * finish. It then runs the actions and waits for both health lanes before popping itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PuzzleMMO {
    public class Cast : BlockState {
        public Cast(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            blockContext.BoardVisual.UnhighlightGems();
            blockContext.BoardVisual.HideFtueContext();
            yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.Emotes));

            yield return ExecuteActions(actions, stateMachine);
            // Both health lanes are passed as one combined flag value.
            yield return new WaitUntil(() => Boot.Instance.VisualSystem.IsLaneDone(
                CommandPlayback.Lane.HealthEnemy
                | CommandPlayback.Lane.HealthPlayer));

            stateMachine.PopState();
        }
    }
}
