/*
 * Asks the board to damage gems in the row of a given cell, forwarding destroyAdjacentOffset for
 * the board to interpret; gem-based calls use the gem's position. The level-only application,
 * Initialize and position effects do nothing, and level and modifiers are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DamageGemsInRowsEffect : NonTargetedEffect
{
    [SerializeField]
    private int damage = 1;

    [SerializeField]
    private bool canDestroyIndestructible = true;
    
    [SerializeField]
    private List<int> destroyAdjacentOffset;
    public override void Initialize(IGemSimulation gemSimulation, int level)
    { }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        Boot.Instance.GameStore.board.DamageGemsInRow(position, damage, canDestroyIndestructible, destroyAdjacentOffset);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(gemSimulation.Position, level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }
}
