/*
 * Holds when each free shop item was last redeemed and copies it to or from the player save game
 * on Database, wrapping each copy in an observable that completes at once.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace PuzzleMMOServer
{
    /// <summary>
    /// When each free shop item was last redeemed (UTC), by item id.
    /// </summary>
    [Serializable]
    public class RedeemedFreeItems
    {
        public const string SaveKey = "RedeemedFreeItems";

        public Dictionary<string, DateTime> RedeemedFreeItemsEntries = new Dictionary<string, DateTime>();

        public static IObservable<RedeemedFreeItems> Load()
        {
            return Observable.Return(Database.PlayerSaveGame.RedeemedFreeItemsInfo.Convert());
        }

        public IObservable<Unit> Save()
        {
            // The save game is updated as soon as Save is called, before anyone subscribes to the
            // returned observable.
            Database.PlayerSaveGame.RedeemedFreeItemsInfo = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
