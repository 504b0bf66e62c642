/*
 * Destroys a single chosen gem. A cell is a valid target when it holds a destructible gem, or any
 * gem if the indestructible flag is set, and the destroy step repeats the same check. The position
 * overload looks up the gem there and delegates to the gem overload.
 */
using System;

using UnityEngine;

/// <summary>
/// Remove the gem that has been long pressed
/// </summary>
[Serializable]
public class RemoveGemAt: TargetedEffect
{
    [SerializeField]
    private bool canDestroyIndestructible;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        // Dont Do anything here. This is used when selecting the gem to destroy
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        var gem = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
        // The lookup is null for an empty cell, and the destroy step then returns early.
        ApplyAbilityEffect(gem, level);
    }

    private void DestroyGem(IGemSimulation gem)
    {
        if(gem == null || (!gem.IsDestructible && !canDestroyIndestructible))
        {
            return;
        }
        Boot.Instance.GameStore.board.DestroyGem(gem.Position, canDestroyIndestructible);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        DestroyGem(gemSimulation);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }

    public override bool IsValidTarget(Vector2Int position)
    {
        var gemSim = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
        return gemSim != null && (gemSim.IsDestructible || canDestroyIndestructible);
    }
}
