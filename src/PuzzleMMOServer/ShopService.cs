/*
 * Serves the shop from the Boot singleton's Database and ItemSystem: it lists items by tag, grants
 * free items subject to a cooldown, and fulfils gem and cash purchases through InventoryService.
 * Each item's ShopDataComponent supplies the bundle to award and, where it applies, the cost and
 * cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UnityEngine;

namespace PuzzleMMOServer 
{
    public static class ShopService 
    {
        public static Dictionary<string, List<string>> GetShopData()
        {
            // Groups item ids by tag name; for example, items A and B tagged Gems and item C
            // tagged Bundles give {Gems:[A,B], Bundles:[C]}.
            return Singleton<Boot>.Instance.Database.ShopItemList.ShopItems.GroupBy(
                item => item.GetTag().TagName, 
                item => item.ItemId,
                (key, f) => new { Key = key, Category = f })
                .ToDictionary(item => item.Key, item => item.Category.ToList());
        }

        public static Dictionary<string, DateTime> GetRedeemedFreeItems()
        {
            return Singleton<Boot>.Instance.Database.RedeemedFreeItems.RedeemedFreeItemsEntries;
        }

        public static DateTime RedeemFreeItem(string itemId)
        {
            var redeemedItems = Singleton<Boot>.Instance.Database.RedeemedFreeItems.RedeemedFreeItemsEntries;
            var shopData = Singleton<Boot>.Instance.ItemSystem.GetItem(itemId).GetComponent<ShopDataComponent>();
            var timeNow = DateTime.UtcNow;

            // An item that has never been redeemed skips the cooldown check and is granted at
            // once.
            if (redeemedItems.ContainsKey(itemId))
            {
                var timeRedeemed = redeemedItems[itemId];
                timeRedeemed = timeRedeemed.AddMinutes(shopData.CoolDownMinutes);

                // The item is refused until the last redemption plus the cooldown is reached. For
                // example, with a redemption at 10:00 and a 30-minute cooldown, it is refused
                // through 10:30 inclusive and granted after that.
                if (timeRedeemed.Subtract(timeNow).TotalSeconds >= 0)
                {
                    var errorMessage = "Free Item " + itemId + " has been redeemed";
                    throw new PuzzleException(ErrorCode.Free_Item_Has_Been_Redeemed, errorMessage);
                }
            }

            // The award happens before the timestamp is written, so if AwardItem throws, the
            // redemption is not recorded.
            InventoryService.AwardItem(shopData.Bundle.Item.ItemId, shopData.Bundle.Qty);
            redeemedItems[itemId] = timeNow;
            return (redeemedItems[itemId]);
        }

        public static void BuyGemItem(string itemId)
        {
            var shopData = Singleton<Boot>.Instance.ItemSystem.GetItem(itemId).GetComponent<ShopDataComponent>();
            var costId = shopData.Cost.Item.ItemId;
            var costQty = shopData.Cost.Qty;
            var itemIdReceived = shopData.Bundle.Item.ItemId;
            var itemQty = shopData.Bundle.Qty;
            // Consume runs before AwardItem, so if it throws, the bundle is never awarded.
            InventoryService.Consume(costId, costQty);
            InventoryService.AwardItem(itemIdReceived, itemQty);
        }

        public static void BuyCashItem(string itemId)
        {
            var shopData = Singleton<Boot>.Instance.ItemSystem.GetItem(itemId).GetComponent<ShopDataComponent>();
            var itemIdReceived = shopData.Bundle.Item.ItemId;
            var itemQty = shopData.Bundle.Qty;
            // Only the bundle is awarded here; this method never calls Consume.
            InventoryService.AwardItem(itemIdReceived, itemQty);
        }
        
    }
}
