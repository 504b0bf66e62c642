/*
 * Holds the spawn dictionary, which is converted from the save's SpawnPointInfo on load and
 * written back on save; both calls finish at once.
 */
using System;
using NetworkMessages;
using UniRx;

namespace PuzzleMMOServer
{
    [Serializable]
    public class SpawnProgress
    {
        public const string SaveKey = "SpawnDatabase";

        public SpawnDictionary SpawnDictionary = new SpawnDictionary();

        public static IObservable<SpawnProgress> Load()
        {
            return Observable.Return(Database.PlayerSaveGame.SpawnPointInfo.Convert());
        }

        public IObservable<Unit> Save()
        {
            // This reaches disk only when Database.Save serializes the save.
            Database.PlayerSaveGame.SpawnPointInfo = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
