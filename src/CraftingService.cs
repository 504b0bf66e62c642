/*
 * Crafting logic over the shared recipe table and the player inventory held by the Boot database
 * singleton. GetCraftingRecipeData flattens every recipe into network message data, replacing item
 * references with their ids. CraftItem looks up a recipe, checks stock, then adds the output and
 * subtracts the inputs from the same inventory list. An unknown recipe id yields null, while a
 * known recipe with too little stock throws PuzzleException, so callers must handle both outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CraftingService
{
    private readonly RecipeTable recipeTable;

    public CraftingService()
    {
        // The table is read once at construction, so Boot and its database must already exist when
        // the service is created.
        this.recipeTable = Singleton<Boot>.Instance.Database.RecipeTable;
    }

    public List<NetworkMessages.CraftingRecipeData> GetCraftingRecipeData()
    {
        // Result order follows the table's dictionary enumeration, and each recipe's RequiredItems
        // become a new list of id and quantity pairs.
        return this.recipeTable.RecipeDictionary.Values.Select(recipeEntry =>
            new NetworkMessages.CraftingRecipeData
            {
                // Single crafted item.
                CraftedItem = new NetworkMessages.CraftingItemData
                {
                    ItemId = recipeEntry.CraftedItem.Item.ItemId,
                    Qty = recipeEntry.CraftedItem.Qty
                },
                // Map each item stored in the required items collection.
                RequiredItems = recipeEntry.RequiredItems.Select(itemEntry =>
                    new NetworkMessages.CraftingItemData
                    {
                        ItemId = itemEntry.Item.ItemId,
                        Qty = itemEntry.Qty
                    }).ToList(),
                RecipeId = recipeEntry.RecipeId
            }).ToList();
    }

    /// <summary>
    /// Stock is checked before the output is added, so the crafted output cannot count toward its
    /// own inputs.
    /// </summary>
    public CraftingItemEntry? CraftItem(string recipeId)
    {
        // Crafting recipe exists...
        if (this.recipeTable.RecipeDictionary.TryGetValue(recipeId, out var value))
        {
            // Check if user has the required items...
            if (DoesUserHaveRequireItems(value.RequiredItems))
            {
                // Add the crafted items to their inventory.
                AddToInventory(value.CraftedItem);

                // Remove the required items from their inventory.
                RemoveFromInventory(value.RequiredItems.ToArray());

                // Return the crafted item...
                return value.CraftedItem;
            }

            // User does not have required items, throw exception...
            throw new PuzzleException(NetworkMessages.ErrorCode.Crafting_Insufficient_Items, "Insufficient items needed to craft");
        }

        // Crafting recipe does not exist.
        return null;
    }

    private static bool DoesUserHaveRequireItems(List<CraftingItemEntry> itemEntries)
    {
        var inventory = Singleton<Boot>.Instance.Database.ItemInventory.Inventory;
        foreach (var craftingItemEntry in itemEntries)
        {
            // Only the first inventory entry with a matching id is compared; for example, needing
            // 3 while holding 2 returns false at once. An empty requirement list returns true.
            var inventoryEntry = inventory.FirstOrDefault(item => craftingItemEntry.Item.ItemId == item.ItemId);
            if (inventoryEntry == null || inventoryEntry.Qty < craftingItemEntry.Qty)
            {
                return false;
            }
        }
        return true;
    }

    private static void AddToInventory(params CraftingItemEntry[] craftingItemEntries)
    {
        foreach (var craftingItemEntry in craftingItemEntries)
        {
            var inventoryEntry = Singleton<Boot>.Instance.Database.ItemInventory.Inventory
                .FirstOrDefault(entry => entry.ItemId == craftingItemEntry.Item.ItemId);
            // Items not yet held get a new entry; otherwise the quantity is added, so crafting 2
            // onto an existing stack of 5 gives 7.
            if (inventoryEntry == null)
            {
                Singleton<Boot>.Instance.Database.ItemInventory.Inventory.Add(
                    new NetworkMessages.ItemInventoryEntry(craftingItemEntry.Item.ItemId, craftingItemEntry.Qty));
            }
            else
            {
                inventoryEntry.Qty += craftingItemEntry.Qty;
            }
        }
    }

    private static void RemoveFromInventory(params CraftingItemEntry[] craftingItemEntries)
    {
        foreach (var craftingItemEntry in craftingItemEntries)
        {
            var inventoryEntry = Singleton<Boot>.Instance.Database.ItemInventory.Inventory
                .FirstOrDefault(entry => entry.ItemId == craftingItemEntry.Item.ItemId);
            if (inventoryEntry != null)
            {
                // Quantities are clamped at zero and the entry stays in the list: holding 2 and
                // removing 3 leaves 0. Items with no entry are skipped.
                inventoryEntry.Qty = Math.Max(0, inventoryEntry.Qty - craftingItemEntry.Qty);
            }
        }
    }
}
