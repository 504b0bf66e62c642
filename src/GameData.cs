/*
 * A lazily created, process-wide holder for the game's player id, which is an empty string until
 * set.
 */
using UnityEngine;

public class GameData
{
    private static GameData instance;
    public static GameData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameData();
            }
            return instance;
        }
    }

    public string GamePlayerId { get; set; } = string.Empty;
}
