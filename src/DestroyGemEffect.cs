/*
 * Destroys up to a level-scaled number of cells from the targeting shape, always chosen without a
 * given center. Position- and gem-based calls drop their argument and take the level-only path.
 * Shuffle reorders the candidates, and the first noOfGems for the level go to the board. The board
 * also destroys indestructible gems when that is allowed.
 */
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

[System.Serializable]
public class DestroyGemEffect : NonTargetedEffect
{
    [NotNull, SerializeField] private ProgressionValueInt noOfGems = new ProgressionValueInt();
    [SerializeField] private bool canDestroyIndestructible;
    [NotNull, SerializeField]
    private BaseEffectTargeting effectTargeting;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        var targets = effectTargeting
            .GetTargetPositions(level)
            .Shuffle()
            .Take(noOfGems.GetValue(level));
        Boot.Instance.GameStore.board.DestroyGems(targets, canDestroyIndestructible);
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }
}
