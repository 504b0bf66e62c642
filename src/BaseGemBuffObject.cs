/*
 * Serializable base for gem buffs, where subclasses decide which gem scripts qualify and add their
 * per-level bonuses into a passed-in EffectModifiers.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class BaseGemBuffObject                               
{
    [Tooltip("Whether buff affects all gems that are matched with it")]
    public bool AffectsAllMatchedGems = false;

    public abstract bool CanBuffGem(GemScriptableObject gemScriptableObject);

    public abstract void ApplyBuff(GemScriptableObject gemScriptableObject, int level,
        EffectModifiers modifier);
}
