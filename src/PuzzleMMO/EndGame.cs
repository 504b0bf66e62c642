/*
 * Plays the end of a battle. It dims the board, waits for all visual commands, runs the actions
 * and pops itself. It then dismisses the board and the narrative, plays the enemy's death when the
 * battle was won, undims the board and raises the game-ended event with the win flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class EndGame : BlockState {
        public EndGame(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return blockContext.BoardVisual.DoDim();
            blockContext.BoardVisual.ResetPhase();
            yield return new WaitUntil(Boot.Instance.VisualSystem.IsDone);
            // The block must contain a BlockEndGame, because First throws when none exists. It is
            // read before ExecuteActions, which can remove entries from the list.
            var blockEndGame = actions.OfType<BlockEndGame>().First();
            yield return ExecuteActions(actions, stateMachine);
            // All the steps below run after PopState has been called.
            stateMachine.PopState();

            var characterVisual = Boot.Instance.GameStore.characters.Get(Boot.Instance.GameStore.Enemy.Reference.Value.PlayerId);

            blockContext.VisualController.GameEventBoardDismiss.Raise();
            FtueNarrativeManager.Instance.HideNarrative();
            if (blockEndGame.IsWin) {
                // The value returned by ChangeState is used as the wait in seconds before the
                // board undims.
                yield return new WaitForSeconds((float) characterVisual.ChangeState(CharacterState.Dead));
            }

            yield return blockContext.BoardVisual.DoUndim();
            blockContext.VisualController.GameEventGameEnded.Raise(blockEndGame.IsWin);
        }
    }
}
