/*
 * The abstract base for serializable ability buffs that add level-scaled values into an
 * EffectModifiers instance.
 */
using System;

[Serializable]
public abstract class BaseAbilityBuffObject
{
    public abstract void ApplyBuff(AbilitySimulation ability, int level, EffectModifiers modifiers);
}
