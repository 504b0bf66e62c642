/*
 * Caches shop state from the server: the shop catalog per category and the time each free item was
 * last redeemed. LoadDatabase runs both requests in parallel and completes when both finish, and
 * Refresh invokes its callback after that. Redeem and buy requests go straight to the player
 * service. On success they ask the ItemCollection to reload the inventory and then report back
 * through the caller's callbacks; failures pass on the server's error code.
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

[CreateAssetMenu(menuName = "Shop/ShopItemCollection")]
public class ShopItemCollection : SerializedScriptableObject
{
    [ShowInInspector]
    private Dictionary<string, DateTime> redeemedFreeItems = new Dictionary<string, DateTime>();

    [ShowInInspector]
    private ReactiveDictionary<string, ReactiveCollection<ItemScriptableObject>> shopItems = new ReactiveDictionary<string, ReactiveCollection<ItemScriptableObject>>();
    private List<ShopCategoryEntry> shopCategoryEntries = new List<ShopCategoryEntry>();

    [SerializeField]
    private ItemCollection itemCollection;
    [SerializeField]
    private ShopItemList shopItemList;

    public Dictionary<string, DateTime> RedeemedFreeItems => redeemedFreeItems;
    public ReactiveDictionary<string, ReactiveCollection<ItemScriptableObject>> ShopItems => shopItems;
    /// <summary>
    /// A new dictionary is built on every read, and two categories with the same tag name would
    /// make ToDictionary throw.
    /// </summary>
    public Dictionary<string, string> ShopCategoryEntries => shopCategoryEntries.ToDictionary(x => x.Tag.TagName, x => x.Name);

    public void Refresh(Action callback)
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
        return Observable.WhenAll(new[]
        {
            LoadDynamicDatabase(),
            LoadStaticDatabase()
        });
    }

    public IObservable<Unit> LoadDynamicDatabase()
    {
        return GameServer.GetPlayerService().RequestRedeemedFreeItems()
            .ContinueWith(message =>
            {
                RedeemedFreeItemsResponse dataResponse = (RedeemedFreeItemsResponse)message.Payload;
                // The whole map is replaced by the server's copy, dropping any local entries.
                redeemedFreeItems = dataResponse.RedeemedFreeItems;
                return Observable.ReturnUnit();
            });
    }

    private IObservable<Unit> LoadStaticDatabase()
    {
        // Category order comes from the local ShopItemList asset, which is read before the server
        // request is made.
        shopCategoryEntries = shopItemList.ShopCategories;
        return GameServer.GetPlayerService().RequestShopItems()
            .ContinueWith(message =>
            {
                ShopItemsResponse dataResponse = (ShopItemsResponse)message.Payload;
                // Each category's item ids are resolved to item assets, and a new dictionary
                // replaces the old one, so holders of the previous ShopItems reference keep the
                // old contents.
                shopItems = dataResponse.ShopItems
                .ToDictionary(pair => pair.Key, pair => pair.Value
                    .Select(itemId => Boot.Instance.ItemSystem.GetItem(itemId)).ToReactiveCollection())
                    .ToReactiveDictionary();

                return Observable.ReturnUnit();
            });
    }

    /// <summary>
    /// Returns the category's position in the list, or the list's count when the tag is unknown:
    /// with three categories, an unknown tag ranks 3, after every known one.
    /// </summary>
    public int RankShopCategoryEntry(string tagName)
    {
        var index = 0;
        for (; index < shopCategoryEntries.Count; index++)
        {
            if (shopCategoryEntries[index].Tag.TagName == tagName)
            {
                return index;
            }
        }
        return index;
    }

    public void RedeemFreeItem(string itemId, Action<DateTime> onSuccess, Action<ErrorCode> onFail)
    {
        GameServer.GetPlayerService().RequestRedeemFreeItem(itemId)
            .Subscribe(message =>
        {
            if (message.ErrorCode == ErrorCode.Success)
            {
                RedeemFreeItemResponse response = (RedeemFreeItemResponse)message.Payload;
                // Refresh is not awaited, so onSuccess may run before the inventory has reloaded.
                itemCollection.Refresh();
                redeemedFreeItems[itemId] = response.LastRedeemedAt;
                onSuccess.Invoke(redeemedFreeItems[itemId]);
            }
            else
                onFail.Invoke(message.ErrorCode);
        });
    }

    public int GetAvailableFreeItemsCount()
    {
        int freeItemsCount = 0;
        foreach (var item in shopItemList.ShopItems)
        {
            var shopDataComponent = item.GetComponent<ShopDataComponent>();
            if (shopDataComponent != null)
            {
                // An item counts as free only with a cost of zero or less and a positive cooldown;
                // items without a ShopDataComponent are skipped.
                if (shopDataComponent.Cost.Qty <= 0 && shopDataComponent.CoolDownMinutes > 0)
                {
                    // Free items that were never redeemed count right away.
                    if (redeemedFreeItems.ContainsKey(item.ItemId))
                    {
                        // Compares the current UTC time with the stored time as it arrived from
                        // the server.
                        var coolDownFinished = System.DateTime.UtcNow.Subtract(redeemedFreeItems[item.ItemId]).TotalMinutes >= shopDataComponent.CoolDownMinutes;
                        // With a 60-minute cooldown, an item redeemed 45 minutes ago is skipped,
                        // and one redeemed 60 or more minutes ago is counted.
                        if (!coolDownFinished)
                        {
                            continue;
                        }
                    }
                    freeItemsCount++;
                }
            }
        }
        return freeItemsCount;
    }

    public void BuyGemItem(string itemId, Action onSuccess, Action<ErrorCode> onFail)
    {
        GameServer.GetPlayerService().RequestBuyGemItem(itemId)
            .Subscribe(message =>
        {
            if (message.ErrorCode == ErrorCode.Success)
            {
                // As with redeeming, the inventory reload runs in the background while onSuccess
                // is called.
                itemCollection.Refresh();
                onSuccess.Invoke();
            }
            else
                onFail.Invoke(message.ErrorCode);
        });
    }

    public void BuyCashItem(string itemId, Action onSuccess, Action<ErrorCode> onFail)
    {
        GameServer.GetPlayerService().RequestBuyCashItem(itemId)
            .Subscribe(message =>
        {
            if (message.ErrorCode == ErrorCode.Success)
            {
                itemCollection.Refresh();
                onSuccess.Invoke();
            }
            else
                onFail.Invoke(message.ErrorCode);
        });
    }
}
