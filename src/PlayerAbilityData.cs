using System;
using UnityEngine;

/// <summary>
/// An ability a player object starts with: which one, and its turn counters by level.
/// </summary>
[Serializable]
public class PlayerAbilityData
{
    [SerializeField]
    private AbilityScriptableObject ability;
    [SerializeField]
    private bool isPassive;
    [SerializeField]
    private ProgressionValueInt initialTurn = new ProgressionValueInt();
    [SerializeField]
    private ProgressionValueInt noOfTurnsAbility = new ProgressionValueInt();

    public AbilityScriptableObject Ability => ability;
    public bool IsPassive => isPassive;
    public ProgressionValueInt InitialTurn => initialTurn;
    public ProgressionValueInt NoOfTurnsAbility => noOfTurnsAbility;
}
