/*
 * Damages up to a level-scaled number of cells drawn from a configured targeting shape. The
 * targeting yields candidate positions, around a given cell or chosen without one. Shuffle
 * reorders them and Take keeps the first noOfGems for the level, so fewer cells are hit when the
 * shape has fewer. The board then applies the damage, reaching indestructible gems only when
 * canDestroyIndestructible is set.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

public class DamageGemsEffect : NonTargetedEffect
{
    [SerializeField] private bool canDestroyIndestructible;
    [NotNull, SerializeField]
    private ProgressionValueInt noOfGems = new ProgressionValueInt();
    [SerializeField] private int damage = 1;
    [NotNull, SerializeField]
    private BaseEffectTargeting effectTargeting;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        var targets = effectTargeting
            .GetTargetPositions(level)
            .Shuffle()
            .Take(noOfGems.GetValue(level));
        Boot.Instance.GameStore.board.DamageGems(targets, damage, canDestroyIndestructible);
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        var targets = effectTargeting
            .GetTargetPositions(position, level)
            .Shuffle()
            .Take(noOfGems.GetValue(level));
        Boot.Instance.GameStore.board.DamageGems(targets, damage, canDestroyIndestructible);
    }

    /// <summary>
    /// Gem-based calls aim the shape at the gem's own position.
    /// </summary>
    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) => ApplyAbilityEffect(gemSimulation.Position, level, modifiers);

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }
}
