/*
 * Keeps the player's inventory as server-loaded Item objects. LoadDatabase fetches the inventory,
 * updates the quantity of Items already in the lookup and builds new ones otherwise, also indexing
 * any that appear in the battle loadout. Consume and SaveDatabase send requests to the player
 * service; a successful consume writes the returned quantity and then reloads everything through
 * Refresh. The query methods read the reactive Items list.
 */
using NetworkMessages;
using Networking;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using ErrorCode = NetworkMessages.ErrorCode;

[CreateAssetMenu(menuName = "Item/ItemCollection")]
public class ItemCollection : SerializedScriptableObject
{

    [ShowInInspector]
    private ReactiveCollection<Item> items = new ReactiveCollection<Item>();
    [SerializeField]
    private List<ItemScriptableObject> battleLoadout = new List<ItemScriptableObject>();

    /// <summary>
    /// Maps an item id to its single Item instance across loads, so UI bound to an Item's quantity
    /// keeps working after a reload.
    /// </summary>
    private readonly Dictionary<string, Item> itemLookup = new Dictionary<string, Item>();

    /// <summary>
    /// Keyed by the item's position in battleLoadout; an item listed twice in the loadout is stored
    /// under its first index only.
    /// </summary>
    private Dictionary<int, Item> battleItems = new Dictionary<int, Item>();

    public ReactiveCollection<Item> Items => items;
    public Dictionary<int, Item> BattleItems => battleItems;

    [Button]
    public void SaveDatabase()
    {
        var inventoryEntryList = new List<ItemInventoryEntry>();
        foreach (var item in items)
        {
            var itemInventoryEntry = new ItemInventoryEntry(item.ItemObject.ItemId, item.ItemQty.Value);
            inventoryEntryList.Add(itemInventoryEntry);
        }
        // The request is sent by subscribing; its result is ignored.
        GameServer.GetPlayerService().RequestInventorySave(inventoryEntryList).Subscribe();
    }

    public Item FindItem(string itemId)
    {
        return itemLookup.TryGetValue(itemId, out var item) ? item : null;
    }

    /// <summary>
    /// Example: a quantity of 3 allows consuming 3 (3 - 3 = 0) but not 4.
    /// </summary>
    public static bool CanConsume(Item item, int quantity)
    {
        return (item.ItemQty.Value - quantity) >= 0;
    }

    public void Consume(Item item, int quantity)
    {
        GameServer.GetPlayerService().RequestConsumeItem(item.ItemObject.ItemId, quantity)
            .Subscribe(
                message =>
                {
                    if (message.ErrorCode == ErrorCode.Success)
                    {
                        ConsumeInventoryItemResponse response = (ConsumeInventoryItemResponse)message.Payload;
                        // The id check ignores responses about another item; only a match updates
                        // the quantity and reloads the inventory.
                        if (item.ItemObject.ItemId == response.ItemId)
                        {
                            item.ItemQty.Value = response.ItemQty;
                            Refresh();
                        }
                    }
                });
    }

    public void Refresh(Action callback = null)
    {
        LoadDatabase()
            .Subscribe(
                _ =>
                {
                    callback?.Invoke();
                });
    }

    public IObservable<Unit> LoadDatabase()
    {
        return GameServer.GetPlayerService().RequestInventory()
            .ContinueWith(message =>
            {
                InventoryDataResponse dataResponse = (InventoryDataResponse)message.Payload;
                // Items is rebuilt from the whole lookup, so items from earlier loads that are
                // absent from this response stay listed with their last quantity.
                items.Clear();
                foreach (var itemInventoryEntry in dataResponse.Inventory)
                {
                    // Ids that the item system cannot resolve are skipped.
                    var item = Boot.Instance.ItemSystem.GetItem(itemInventoryEntry.ItemId);
                    if (item != null)
                    {
                        if (itemLookup.TryGetValue(itemInventoryEntry.ItemId, out var existingItem))
                        {
                            existingItem.ItemQty.Value = itemInventoryEntry.Qty;
                        }
                        else
                        {
                            var newItem = new Item(item, itemInventoryEntry.Qty, this);
                            int index = battleLoadout.FindIndex((loadoutItem) => loadoutItem == item);
                            if (index != -1)
                            {
                                battleItems.Add(index, newItem);
                            }
                            itemLookup.Add(itemInventoryEntry.ItemId, newItem);
                        }
                    }
                }
                items.AddRange(itemLookup.Values);
                return Observable.ReturnUnit();
            });
    }

    public bool HasItem(ObjectTag tag)
    {
        for (int i = 0; i < items.Count; i++)
        {
            Item itemData = items.ElementAt(i);
            // An item that carries the tag but has zero quantity does not count.
            if (itemData.ItemObject.ContainsTag(tag) && itemData.ItemQty.Value > 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasItem(string id)
    {
        var itemData = items.FirstOrDefault(x => x.ItemObject.ItemId == id);
        if (itemData == null) return false;

        if (itemData.ItemQty.Value <= 0) return false;
        else return true;
    }

    public bool HasEnough(string id, int amount)
    {
        var itemData = items.FirstOrDefault(x => x.ItemObject.ItemId == id);
        if (itemData == null) return false;

        // Equal is enough: a quantity of 5 satisfies an amount of 5.
        if (itemData.ItemQty.Value < amount) return false;
        else return true;
    }
}
