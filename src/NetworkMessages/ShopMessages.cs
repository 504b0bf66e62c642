/*
 * Serializable payloads for listing shop items, redeeming free items and buying with gems or cash.
 * The buy responses are empty, while the free-item messages carry item ids and redemption times.
 */
using System;
using System.Collections.Generic;

namespace NetworkMessages
{
    [Serializable]
    public struct ShopItemsRequest
    {
    }

    [Serializable]
    public struct ShopItemsResponse
    {
        /// <summary>Item ids by category tag name.</summary>
        public Dictionary<string, List<string>> ShopItems;
    }

    [Serializable]
    public struct RedeemedFreeItemsRequest
    {
    }

    [Serializable]
    public struct RedeemedFreeItemsResponse
    {
        /// <summary>
        /// Maps each redeemed free item id to the DateTime it was redeemed.
        /// </summary>
        public Dictionary<string, DateTime> RedeemedFreeItems;
    }

    [Serializable]
    public struct RedeemFreeItemRequest
    {
        public string ItemId;
    }

    [Serializable]
    public struct RedeemFreeItemResponse
    {
        /// <summary>
        /// The redemption time of the single item named in the matching request.
        /// </summary>
        public DateTime LastRedeemedAt;
    }

    [Serializable]
    public struct BuyGemItemResponse
    {
    }

    [Serializable]
    public struct BuyCashItemResponse
    {
    }
}
