/*
 * Serializable payload types for inventory, item conversion, crafting, chest and collectible
 * messages; every one has no fields, so its type alone identifies the message.
 */
using System;

namespace NetworkMessages
{
    [Serializable]
    public struct InventoryDataRequest
    {
    }

    [Serializable]
    public struct AwardItemsResponse
    {
    }

    [Serializable]
    public struct ItemConversionResponse
    {
    }

    [Serializable]
    public struct CraftingRecipesRequest
    {
    }

    [Serializable]
    public struct ChestsRequest
    {
    }

    [Serializable]
    public struct ChestSaveResponse
    {
    }

    [Serializable]
    public struct CollectCollectibleResponse
    {
    }
}
