/*
 * Non-targeted effect in which every override has an empty body, so applying it through any entry
 * point changes nothing.
 */
using UnityEngine;

public class EmptyEffect : NonTargetedEffect
{
    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
    }


    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }
}
