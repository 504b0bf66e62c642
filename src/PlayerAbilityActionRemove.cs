/*
 * Ability action data that holds a single Id for a removal.
 */
using JetBrains.Annotations;

using UnityEngine;

public class PlayerAbilityActionRemove : PlayerAbilityAction
{
    public string Id;
}
