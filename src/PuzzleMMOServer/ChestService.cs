/*
 * Gets and sets the chest list held on Boot.Instance.Database.
 */
using System.Collections.Generic;
using NetworkMessages;

namespace PuzzleMMOServer
{
    public class ChestService
    {
        public static List<ChestData> GetChests()
        {
            return Boot.Instance.Database.SpawnedChest.SpawnedChestData;
        }

        public static void SaveChests(List<ChestData> chestData)
        {
            // Keeps the caller's list itself, so later edits to that list alter the stored data.
            Boot.Instance.Database.SpawnedChest.SpawnedChestData = chestData;
        }
    }
}
