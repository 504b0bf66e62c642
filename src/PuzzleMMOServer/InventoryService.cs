/*
 * Manages the player's item inventory, a list of ItemInventoryEntry records in
 * Boot.Instance.Database.ItemInventory that are looked up by ItemId. Awards add to an existing
 * entry or create a new one, except that pet-tagged items become captured pets through PetService.
 * Consume, HasEnough and ConvertItem read and lower quantities, and they report failures as
 * PuzzleException.
 */
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using PuzzleMMOServer;
using UnityEngine;

namespace PuzzleMMOServer
{
    public class InventoryService 
    {
        public static List<ItemInventoryEntry> GetInventory ()
        {
            return Boot.Instance.Database.ItemInventory.Inventory;
        }
        
        /// <summary>
        /// Replaces the whole stored list with the given one instead of merging entries.
        /// </summary>
        public static void SaveInventory(List<ItemInventoryEntry> inventory) 
        {
            Boot.Instance.Database.ItemInventory.Inventory = inventory;
        }

        public static void AwardItems(List<AwardData> awardList)
        {
            foreach(var award in awardList)
            {
                InventoryService.AwardItem(award.ItemId, award.ItemQty);
            }
        }

        /// <summary>
        /// For ordinary items, an entry holding Qty 5 that is awarded 3 becomes 8, and a missing
        /// entry is created with the awarded quantity.
        /// </summary>
        public static void AwardItem(string itemId, int quantity)
        {
            var item = Boot.Instance.ItemSystem.GetItem(itemId);
            // For pet items the quantity is ignored: one pet is captured at level 1 and no
            // inventory entry is touched.
            if (item.ContainsTag(Boot.Instance.ItemSystem.PetTag) && item.PlayerObject != null)
            {
                PetService.CapturePet(item.PlayerObject.Guid, 1);
                return;
            }
            
            //Find the item in user's inventory
            var itemEntry = Boot.Instance.Database.ItemInventory.Inventory.FirstOrDefault(entry => entry.ItemId == itemId);
            //If no entry exists, add it in
            if(itemEntry == null)
            {
                Boot.Instance.Database.ItemInventory.Inventory.Add(new ItemInventoryEntry(itemId, quantity));
                return;
            }

            //Just add the quantity if there
            itemEntry.Qty += quantity;
        }

        /// <summary>
        /// Spends the source item to award the target. GetCost gives how many fromId units buy
        /// quantity of toId; that cost must be positive and no more than the amount held, or a
        /// PuzzleException is thrown before anything changes. The award goes through AwardItem, so
        /// a pet-tagged target becomes a captured pet.
        /// </summary>
        public static void ConvertItem(string fromId, string toId, int quantity)
        {
            var fromEntry = Boot.Instance.Database.ItemInventory.Inventory.Find(x => x.ItemId == fromId);
            if(fromEntry == null)
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid itemId");
            }

            var costQuantity = Boot.Instance.ItemConversion.GetCost(fromId, toId, quantity);
            if(costQuantity <= 0)
            {
                throw new PuzzleException(ErrorCode.Failure, "Invalid amount to convert");
            }

            if(fromEntry.Qty < costQuantity)
            {
                throw new PuzzleException(ErrorCode.Inventory_Insufficient_Items, "Insufficient inventory to convert");
            }

            fromEntry.Qty = fromEntry.Qty - costQuantity;

            AwardItem(toId, quantity);
        }

        /// <summary>
        /// Throws when the entry is missing or holds fewer than quantity. Otherwise it lowers the
        /// count and returns what remains, so Qty 10 consuming 4 returns 6.
        /// </summary>
        public static int Consume(string itemId, int quantity)
        {
            var item = Boot.Instance.Database.ItemInventory.Inventory.Find(x => x.ItemId == itemId);
            if(item == null || item.Qty < quantity)
            {
                throw new PuzzleException(ErrorCode.Inventory_Insufficient_Items, "Insufficient inventory to consume");
            }

            item.Qty -= quantity;
            return item.Qty;
        }

        /// <summary>
        /// A missing entry throws Invalid_Id instead of returning false, so callers must handle
        /// both outcomes.
        /// </summary>
        public static bool HasEnough(string itemId, int quantity)
        {
            var item = Boot.Instance.Database.ItemInventory.Inventory.Find(x => x.ItemId == itemId);
            if(item == null)
            {
                throw new PuzzleException(ErrorCode.Invalid_Id, "Invalid itemId");
            }

            return item.Qty >= quantity;
        }

    }
}
