using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Catalog of every character in the game.
/// </summary>
[CreateAssetMenu(menuName = "Systems/PlayerSystem")]
public class PlayerSystem : ScriptableObject
{
    [SerializeField]
    private List<PlayerObject> playersInGame = new List<PlayerObject>();

    public List<PlayerObject> PlayersInGame => playersInGame;

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public static PlayerObject GetPlayerObject(string id)
    {
        return GameStore.GetPlayerObject(id);
    }
}
