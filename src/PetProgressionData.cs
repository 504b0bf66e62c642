using System;
using UnityEngine;

/// <summary>
/// The costs and values of raising one rarity of pet, by level.
/// </summary>
[Serializable]
public class PetProgressionData
{
    [SerializeField]
    private ProgressionValueInt petFoodRequired = new ProgressionValueInt();
    [SerializeField]
    private ProgressionValueInt evolveForRelease = new ProgressionValueInt();
    /// <summary>
    /// Pet essence paid for each trait roll; entry n is the cost of the n-th roll.
    /// </summary>
    [SerializeField]
    private ProgressionTableInt evolveCost = new ProgressionTableInt();
    [SerializeField]
    private ProgressionValueFloat catchResistance = new ProgressionValueFloat();

    public ProgressionValueInt PetFoodRequired => petFoodRequired;
    public ProgressionValueInt EvolveForRelease => evolveForRelease;
    public ProgressionTableInt EvolveCost => evolveCost;
    public ProgressionValueFloat CatchResistance => catchResistance;
}
