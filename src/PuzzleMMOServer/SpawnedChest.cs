/*
 * Holds the list of spawned chests, read from the save's SpawnedChestInfo and written back into
 * it; neither call touches disk itself.
 */
using System;
using System.Collections.Generic;
using NetworkMessages;
using UniRx;

namespace PuzzleMMOServer
{
    [Serializable]
    public class SpawnedChest
    {
        public const string SaveKey = "SpawnedChest";

        public List<ChestData> SpawnedChestData = new List<ChestData>();

        public static IObservable<SpawnedChest> Load()
        {
            return Observable.Return(Database.PlayerSaveGame.SpawnedChestInfo.Convert());
        }

        public IObservable<Unit> Save()
        {
            Database.PlayerSaveGame.SpawnedChestInfo = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
