/*
 * Plays a move. It collects the cells touched by gem create and remove actions, including those
 * inside nested blocks, and if there are any it dims the board and highlights them. When a
 * cast-modifier action names an ability with a projectile prefab and a known caster, it stores a
 * cast description on the shared BlockContext before the actions run. Afterwards it waits for both
 * health lanes, clears the highlight, undims and pops.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PuzzleMMO {
    public class Move : BlockState {
        public Move(IEnumerable<IAction> actions) : base(actions) {
        }

        /// <summary>
        /// Recurses into BlockActionList entries, and positions are not deduplicated. For example,
        /// [Remove(1,1), Block[Create(1,1), Create(2,0)]] gives [(1,1), (1,1), (2,0)].
        /// </summary>
        private List<Vector2Int> GetHighlightedPositions(List<IAction> actionList) {
            var highlights = new List<Vector2Int>();
            foreach (var action in actionList) {
                switch (action) {
                    case BlockActionList blockAction:
                        highlights.AddRange(GetHighlightedPositions(blockAction.Actions));
                        break;
                    case GemActionCreate createGemAction:
                        highlights.Add(createGemAction.Position);
                        break;
                    case GemActionRemove removeGemAction:
                        highlights.Add(removeGemAction.Position);
                        break;
                }
            }

            return highlights;
        }
        
        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            // Computed from the full list before ExecuteActions runs.
            List<Vector2Int> highlightedPositions = GetHighlightedPositions(actions);
            if (highlightedPositions.Count > 0) {
                yield return blockContext.BoardVisual.DoDim();
                yield return blockContext.BoardVisual.HighlightPositions(highlightedPositions);
            }

            // FirstOrDefault returns null when the block has no such action, which skips the whole
            // cast setup.
            var abilityActionCastModifiers =
                (AbilityActionCastModifiers) actions.FirstOrDefault(action => action is AbilityActionCastModifiers);
            if (abilityActionCastModifiers != null) {
                var abilityVisual = Boot.Instance.GameStore.GetAbilityVisual(abilityActionCastModifiers.Id);
                // Only abilities with a projectile prefab get a cast description.
                if (abilityVisual.AbilityScript.ProjectilePrefab != null) {
                    var casterId = Boot.Instance.GameStore.GetCaster(abilityActionCastModifiers.Id);
                    // A null or empty caster id also skips the cast description.
                    if (!string.IsNullOrEmpty(casterId)) {
                        // The highlighted cells double as the projectile target positions, and the
                        // description is set before ExecuteActions runs.
                        blockContext.AbilityVisualCastAction = new AbilityVisualCastAction {
                            Id = casterId,
                            Positions = highlightedPositions,
                            IsSingleProjectile = abilityVisual.AbilityScript.IsSingleProjectile,
                            AbilityMissilePrefab = abilityVisual.AbilityScript.ProjectilePrefab
                        };
                    }
                }
            }
            
            yield return ExecuteActions(actions, stateMachine);

            // This cleanup matches the dim step above and runs only when cells were highlighted.
            if (highlightedPositions.Count > 0) {
                yield return new WaitUntil(() =>
                    Boot.Instance.VisualSystem.IsLaneDone(CommandPlayback.Lane.HealthEnemy
                                                          | CommandPlayback.Lane.HealthPlayer));
                blockContext.BoardVisual.UnHighlight();
                yield return blockContext.BoardVisual.DoUndim();
            }
            stateMachine.PopState();
        }
    }
}
