/*
 * Asks the board to damage gems in a cross around a given cell, forwarding a single
 * destroyAdjacentOffset value for the board to interpret; gem-based calls use the gem's position.
 * The level-only overload, Initialize and position effects do nothing, and level and modifiers are
 * ignored.
 */
using UnityEngine;

[System.Serializable]
public class DamageGemsInCrossAreaEffect : NonTargetedEffect
{
    [SerializeField]
    private int damage = 1;

    [SerializeField]
    private bool canDestroyIndestructible = true;

    [SerializeField]
    private int destroyAdjacentOffset = 1;

    public override void Initialize(IGemSimulation gemSimulation, int level)
    { }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        Boot.Instance.GameStore.board.DamageGemsInCross(position, damage, canDestroyIndestructible, destroyAdjacentOffset);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(gemSimulation.Position, level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }
}
