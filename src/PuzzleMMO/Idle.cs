/*
 * Waits for player input while showing guidance. A tutorial item prompt comes first; failing that,
 * a gem highlight with optional tutorial text; only when neither is present, a repeating move
 * hint. The hint runs on a UniRx timer that fires after the configured delay and then at the
 * configured interval, and OnExit disposes it. OnEnter never calls PopState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace PuzzleMMO {
    public class Idle : BlockState {

        private GemActionHint currentHint;
        private GemActionHighlight currentHighlight;
        private ItemFtueAction itemFtueAction;
        
        /// <summary>
        /// Subscription for the repeating hint, kept so that OnExit, or a later OnEnter, can
        /// dispose it.
        /// </summary>
        private IDisposable timer;

        public Idle(IEnumerable<IAction> actions) : base(actions) {
        }

        public override IEnumerator OnEnter(BlockStateMachine stateMachine, BlockContext blockContext) {
            blockContext.BoardVisual.UnhighlightGems();
            // Only the first action of each kind is used, and the later branches are checked only
            // when the earlier ones find nothing.
            itemFtueAction = actions.OfType<ItemFtueAction>().FirstOrDefault();
            if (itemFtueAction != null) {
                yield return new WaitUntil(Boot.Instance.VisualSystem.IsDone);
                blockContext.BoardVisual.DisplayFtueItemContext(itemFtueAction.PlayerId,
                    itemFtueAction.TriggerId, itemFtueAction.ItemSlot);
            } else {
                currentHighlight = actions.OfType<GemActionHighlight>().FirstOrDefault();
                if (currentHighlight != null) {
                    yield return new WaitUntil(Boot.Instance.VisualSystem.IsDone);
                    blockContext.BoardVisual.HighLightGems(currentHighlight.HighlightGems,
                        currentHighlight.PointerPosition, currentHighlight.ShouldDimBoardIfPossible);
                    // Tutorial text appears only when the highlight carries a non-empty trigger
                    // id.
                    if (!string.IsNullOrEmpty(currentHighlight.TriggerId)) {
                        blockContext.BoardVisual.DisplayFtueContext(currentHighlight.PlayerId,
                            currentHighlight.TriggerId, currentHighlight.GemId);
                    }
                } else {
                    currentHint = actions.OfType<GemActionHint>().FirstOrDefault();
                    if (currentHint != null) {
                        // Disposing any earlier timer first keeps a second entry from leaving two
                        // hint timers running.
                        timer?.Dispose();
                        // For example, with TimeToShowHint 5 and HintInterval 3, hints fire 5, 8
                        // and 11 seconds after entry, and so on until disposal.
                        timer = Observable.Timer(TimeSpan.FromSeconds(Boot.Instance.GameStore.BoardConfig.TimeToShowHint),
                            TimeSpan.FromSeconds(Boot.Instance.GameStore.BoardConfig.HintInterval)).Subscribe(_ => {
                            // Gem positions are looked up on every tick, so the hint follows the
                            // gems' current cells.
                            var gem1 = GemVisual.GemVisuals[currentHint.HintId1];
                            var gem2 = GemVisual.GemVisuals[currentHint.HintId2];
                            blockContext.BoardVisual.TriggerHint(gem1.Position, gem2.Position);
                        });
                    }
                }
            }
        }

        public override void OnExit() {
            timer?.Dispose();
            base.OnExit();
        }
    }
}
