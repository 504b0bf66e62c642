/*
 * Pairs a buff definition with the level it was granted at, so each later ApplyBuff call adds that
 * definition's level-scaled modifiers for an ability.
 */
using Sirenix.OdinInspector;

using UnityEngine;

public class AbilityBuff
{
    private readonly BaseAbilityBuffObject baseAbilityBuffObject;
    private int Level { get; }

    public AbilityBuff(BaseAbilityBuffObject abilityBuffObject, int level)
    {
        baseAbilityBuffObject = abilityBuffObject;
        Level = level;
    }

    public void ApplyBuff(AbilitySimulation ability, EffectModifiers modifiers)
    {
        baseAbilityBuffObject.ApplyBuff(ability, Level, modifiers);
    }
}
