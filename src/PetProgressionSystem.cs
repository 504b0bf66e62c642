/*
 * Finds the progression data for a pet by the rarity of its player object. The object is passed in
 * directly or looked up from its id through the player catalog.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Pet progression (food, release value, trait roll costs, catch resistance) by rarity.
/// </summary>
[CreateAssetMenu(menuName = "Systems/PetProgressionSystem")]
public class PetProgressionSystem : SerializedScriptableObject
{
    [SerializeField]
    private Dictionary<RarityType, PetProgressionData> progressionByRarity = new Dictionary<RarityType, PetProgressionData>();

    public PetProgressionData GetProgressionDataForPet(PlayerObject playerObject)
    {
        // The dictionary indexer throws KeyNotFoundException for a rarity that has no entry.
        return progressionByRarity[playerObject.Rarity];
    }

    public PetProgressionData GetProgressionDataForPet(string playerObjectId)
    {
        return GetProgressionDataForPet(PlayerSystem.GetPlayerObject(playerObjectId));
    }
}
