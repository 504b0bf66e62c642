/*
 * Pairs a buff definition with the level it was granted at, so later checks and applications need
 * only the gem.
 */
using UnityEngine;

public class GemBuff
{
    private readonly BaseGemBuffObject baseGemBuffObject;

    private int Level { get; }

    public bool AffectsAllMatchedGems => baseGemBuffObject.AffectsAllMatchedGems;


    public GemBuff(BaseGemBuffObject gemBuffObject, int level)
    {
        this.baseGemBuffObject = gemBuffObject;
        Level = level;
    }

    public bool CanBuffGem(GemScriptableObject gemScriptableObject)
    {
        return baseGemBuffObject.CanBuffGem(gemScriptableObject);
    }

    public void ApplyBuff(IGemSimulation gemSimulation, EffectModifiers modifiers)
    {
        // The stored Level is passed on, and the buff receives the gem's script rather than the
        // gem itself.
        baseGemBuffObject.ApplyBuff(gemSimulation.GemScript, Level, modifiers);
    }
}
