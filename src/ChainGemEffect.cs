/*
 * Sets the chain health of gems picked by the configured targeting to a fixed, level-scaled value.
 * Every entry point routes to the level-only overload, whatever position or gem it receives, so
 * the result never depends on where the effect was triggered.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using static SRF.SRFIListExtensions;

[Serializable]
public class ChainGemEffect : NonTargetedEffect {

    [NotNull]
    [SerializeField]
    private ProgressionValueInt noOfRandomGems = new ProgressionValueInt();

    [FormerlySerializedAs("chainHealthIncrease")] [NotNull]
    [SerializeField]
    private ProgressionValueInt chainHealthSet = new ProgressionValueInt();

    [NotNull]
    [SerializeField]
    private BaseEffectTargeting effectTargeting = new EffectTargetingBox();
    
    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers =null ) {
        // Take limits the positions before the null check, so an empty cell still uses up one of
        // the noOfRandomGems slots: with 3 slots and targets [empty, gem, gem, gem], only two gems
        // change.
        foreach (Vector2Int targetPosition in effectTargeting.GetTargetPositions(level).Take(noOfRandomGems.GetValue(level))) {
            IGemSimulation gemSimulation = Singleton<Boot>.Instance.GameStore.gemSimulationState[
                targetPosition.x, targetPosition.y];
            if (gemSimulation != null) {
                Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.gemSimulationState, new GemActionUpdateChainHealth() {
                    Id = gemSimulation.Id,
                    ChainHealth = chainHealthSet.GetValue(level)
                });
            }
        }
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level) {
        ApplyAbilityEffect(level);
    }
}
