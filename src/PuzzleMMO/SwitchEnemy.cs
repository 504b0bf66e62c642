/*
 * Replaces the defeated enemy during battle. With the board dimmed and visuals settled, it plays
 * the old enemy's death and resets enemy visuals on the controller. It then moves the new enemy,
 * with its pet, to the enemy battle position facing left. Without a BlockSwitchEnemy action only
 * the dim, undim and waits run, and the state pops after the board undims and visuals finish.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class SwitchEnemy : BlockState {
        public SwitchEnemy(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            yield return blockContext.BoardVisual.DoDim();
            yield return new WaitUntil(Boot.Instance.VisualSystem.IsDone);
            var blockSwitchEnemy = actions.OfType<BlockSwitchEnemy>().FirstOrDefault();
            if (blockSwitchEnemy != null) {
                var oldEnemyVisual = Boot.Instance.GameStore.characters.Get(blockSwitchEnemy.OldEnemyId);
                // The value returned by ChangeState is used as the wait in seconds, so the reset
                // starts only after the death state's duration.
                yield return new WaitForSeconds((float) oldEnemyVisual.ChangeState(CharacterState.Dead));
                blockContext.VisualController.ResetEnemy();
                
                var characterVisual = Boot.Instance.GameStore.characters.Get(blockSwitchEnemy.NewEnemyId);
                characterVisual.MoveToBattlePosition(
                    SpawnManager.Instance.SpawnPoint.EnemyBattlePosition.position,
                    BattleOrientation.FacingLeft,
                    spawnPetInBattle: true);
            }
            
            yield return blockContext.BoardVisual.DoUndim();
            yield return new WaitUntil(Boot.Instance.VisualSystem.IsDone);
            stateMachine.PopState();
        }
    }
}
