using UnityEngine;

public class MultiplierGemBuff : BaseGemBuffObject
{
    [SerializeField] ProgressionValueInt AddToMultiplierValue = new ProgressionValueInt();

    public override bool CanBuffGem(GemScriptableObject gemScriptableObject)
    {
        return true;
    }

    /// <summary>
    /// Any gem qualifies. The first multiplier replaces the neutral 1, and later ones add to it:
    /// values 2 then 3 give 5, not 6. The Bonus tag is always added.
    /// </summary>
    public override void ApplyBuff(GemScriptableObject gemScriptableObject, int level, EffectModifiers modifier)
    {
        if (modifier.Multiplier == 1) //no multiplier so far, set this one
        {
            modifier.Multiplier = AddToMultiplierValue.GetValue(level);
        }
        else //already have a multiplier, add to it
        {
            modifier.Multiplier += AddToMultiplierValue.GetValue(level);
        }
        
        modifier.BuffTags.Add(BuffTag.Bonus);
    }
}
