/*
 * Reads and replaces the player record in Boot.Instance.Database.PlayerTable; saving swaps in the
 * given object rather than merging fields.
 */
using NetworkMessages;
using PuzzleMMOServer;

namespace PuzzleMMOServer
{
    static class PlayerDataService
    {
        public static PlayerData GetPlayerData() 
        {
            return Boot.Instance.Database.PlayerTable.PlayerData;
        }

        public static void SavePlayerData(PlayerData playerData) 
        {
            Boot.Instance.Database.PlayerTable.PlayerData = playerData;
        }
    }
}
