using System;
using System.Collections.Generic;
using UniRx;

namespace PuzzleMMOServer
{
    /// <summary>
    /// The collectibles waiting in the world and when they are next rolled (UTC).
    /// </summary>
    [Serializable]
    public class CollectibleState
    {
        public const string SaveKey = "CollectibleStateDB";

        public DateTime NextRefreshTime = new DateTime(0, DateTimeKind.Utc);
        public List<string> CurrentCollectible = new List<string>();

        public static IObservable<CollectibleState> Load()
        {
            return Observable.Return(Database.PlayerSaveGame.CollectiblesInfo.Convert());
        }

        public IObservable<Unit> Save()
        {
            Database.PlayerSaveGame.CollectiblesInfo = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
