/*
 * Action data listing several ability-create entries; the list starts empty.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

public class PlayerAbilitiesActionCreate : PlayerAbilityAction
{
    public List<PlayerAbilityActionCreate> PlayerAbilities = new List<PlayerAbilityActionCreate>();
}
