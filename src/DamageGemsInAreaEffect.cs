/*
 * Passes a chosen cell to the board, which damages gems in a gridSize area around it. The
 * level-only overload does nothing, so a position or a gem is required.
 */
using JetBrains.Annotations;
using UnityEngine;

[System.Serializable]
public class DamageGemsInAreaEffect : TargetedEffect
{
    [SerializeField]
    private int damage = 1;
    [SerializeField]
    private bool canDestroyIndestructible = true;
    [SerializeField]
    private int gridSize = 3;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        Boot.Instance.GameStore.board.DamageGemsInArea(position, damage, canDestroyIndestructible, gridSize);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(gemSimulation.Position, level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }

    /// <summary>
    /// A cell is a valid target only when it holds a gem that is destructible or
    /// canDestroyIndestructible is set; empty cells are rejected.
    /// </summary>
    public override bool IsValidTarget(Vector2Int position)
    {
        IGemSimulation gemSimulation = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
        return gemSimulation != null && (gemSimulation.IsDestructible || canDestroyIndestructible);
    }
}
