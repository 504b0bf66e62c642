/*
 * Lists every ability asset in the game and looks one up by Guid through a dictionary built on the
 * first GetAbility call.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

[CreateAssetMenu(menuName = "Ability/AbilityInventory")]
public class AbilitySystem : ScriptableObject
{
    [SerializeField]
    private List<AbilityScriptableObject> abilitiesInGame = new List<AbilityScriptableObject>();

    private Dictionary<string, AbilityScriptableObject> abilityDictionary;
    public IEnumerable<AbilityScriptableObject> AllAbilities => abilitiesInGame;

    public AbilityScriptableObject GetAbility(string guid)
    {
        // initialize simple dictionary
        if (abilityDictionary == null)
        {
            abilityDictionary = abilitiesInGame.ToDictionary(abilityEntry => abilityEntry.Guid,
                abilityEntry => abilityEntry);
        }

        // An unknown guid throws KeyNotFoundException, and duplicate guids make ToDictionary throw
        // on the first call.
        return abilityDictionary[guid];
    }
}
