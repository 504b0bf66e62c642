/*
 * Action data carrying a sequence of ability-remove entries; it starts null.
 */
using System.Collections.Generic;

public class PlayerAbilitiesActionRemove : PlayerAbilityAction
{
    public IEnumerable<PlayerAbilityActionRemove> PlayerAbilityActionRemoves;
}
