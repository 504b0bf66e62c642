/*
 * Raises the chain health of gems chosen by a targeting pattern centred on a given position,
 * adding a level-scaled amount to each gem's current value. The gem overload forwards that gem's
 * own position, and IsValidTarget accepts any cell.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using static SRF.SRFIListExtensions;

[Serializable]
public class ChainGemEffectAt : TargetedEffect {
    [NotNull]
    [SerializeField]
    private ProgressionValueInt noOfRandomGems = new ProgressionValueInt();

    [NotNull]
    [SerializeField]
    private ProgressionValueInt chainHealthIncrease = new ProgressionValueInt();

    [NotNull]
    [SerializeField]
    private BaseEffectTargeting effectTargeting = new EffectTargetingBox();
    
    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null) {  }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        // Positions are limited to noOfRandomGems before empty cells are skipped, so empty cells
        // count toward the limit.
        foreach (Vector2Int targetPosition in effectTargeting
                    .GetTargetPositions(position, level)
                    .Take(noOfRandomGems.GetValue(level))) {
            IGemSimulation gemSimulation = Singleton<Boot>.Instance.GameStore.gemSimulationState[
                targetPosition.x, targetPosition.y];
            if (gemSimulation != null) {
                Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.gemSimulationState, new GemActionUpdateChainHealth() {
                    Id = gemSimulation.Id,
                    ChainHealth = gemSimulation.ChainHealth + chainHealthIncrease.GetValue(level)
                });
            }
        }
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(gemSimulation.Position, level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level) {
       ApplyAbilityEffect(level);
    }
    
    public override bool IsValidTarget(Vector2Int position) {
        return true; 
    }
}
