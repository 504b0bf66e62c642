/*
 * Moves the player's item list between the shared save and memory, and seeds an empty inventory
 * with the starting items.
 */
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

        /// <summary>
        /// An empty save gets a copy of the starting items, as PetInventory gets the starting pet.
        /// </summary>
        public static IObservable<ItemInventory> Load(List<ItemInventoryEntry> startingInventory)
        {
            var itemInventory = Database.PlayerSaveGame.ItemInventory.Convert();
            // Only the count is checked, so an inventory emptied during play is also reseeded on
            // the next load.
            if (itemInventory.Inventory.Count == 0)
            {
                // New entries are built from ItemId and Qty, so the player's inventory does not
                // share entry objects with the starting list.
                itemInventory.Inventory = startingInventory.ConvertAll(entry => new ItemInventoryEntry(entry.ItemId, entry.Qty));
            }

            return Observable.Return(itemInventory);
        }

        public IObservable<Unit> Save()
        {
            Database.PlayerSaveGame.ItemInventory = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
