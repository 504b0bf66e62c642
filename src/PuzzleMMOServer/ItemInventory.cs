using System;
using System.Collections.Generic;
using NetworkMessages;
using UniRx;

namespace PuzzleMMOServer
{
    [Serializable]
    public class ItemInventory
    {
        public const string SaveKey = "ItemInventoryDB";

        public List<ItemInventoryEntry> Inventory = new List<ItemInventoryEntry>();

        public static IObservable<ItemInventory> Load()
        {
            return Observable.Return(Database.PlayerSaveGame.ItemInventory.Convert());
        }

        public IObservable<Unit> Save()
        {
            Database.PlayerSaveGame.ItemInventory = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
