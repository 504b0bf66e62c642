/*
 * Defines the message contracts used with the server. Each message shares the IMessage shape,
 * which holds a CorrelationId, an untyped Payload and an ErrorCode. The request and response
 * structs here serve as those payloads, covering pet capture, item awards, crafting, item
 * conversion, chests, inventory, currency purchases, achievements, Ftue progress, collectibles and
 * dailies. A caller fills a request struct and later reads the matching response struct together
 * with the message's ErrorCode. Most of these structs carry the Serializable attribute, but
 * several responses and all the Ftue structs do not.
 */
using System;
using System.Collections.Generic;
using NetworkMessages;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace NetworkMessages
{
    /// <summary>
    /// Result codes for a message; each member has an explicit value, so reordering members does
    /// not change what a stored or sent number means.
    /// </summary>
    [System.Serializable]
    public enum ErrorCode
    {
        Success = 0,
        Timeout = 1,

        Crafting_Insufficient_Items = 2,
        Inventory_Insufficient_Items = 3,

        Invalid_Id = 4,

        Failure = 5,

        Insufficient_Evolve = 6,
        No_Valid_Evolve = 7,

        Free_Item_Has_Been_Redeemed = 8,

        Insufficent_Xp = 9
    }

    public interface IMessage
    {
        string CorrelationId { get; }
        /// <summary>
        /// Payload is typed as object, so the receiver must cast it to the request or response
        /// struct it expects for that message.
        /// </summary>
        object Payload { get; }
        ErrorCode ErrorCode { get; }
    }

    [System.Serializable]
    public struct PetCaptureRequest
    {
        public string PlayerObjectId;
        public int Level;
    }

    [System.Serializable]
    public struct PetCaptureResponse
    {
        public PetData PetData;
    }

    [System.Serializable]
    public struct AwardItemsRequest
    {
        /// <summary>
        /// One entry per item to award, each pairing an item id with a quantity.
        /// </summary>
        public List<AwardData> AwardList;
    }

    [Serializable]
    public struct AwardData
    {
        public string ItemId;
        public int ItemQty;
    }

    [System.Serializable]
    public struct CraftItemRecipeRequest
    {
        public string RecipeId;
    }

    [System.Serializable]
    public struct CraftItemRecipeResponse
    {
        public string CraftedItemId;
        public int CraftedItemQty;
    }

    [System.Serializable]
    public struct CraftingRecipesResponse
    {
        public List<CraftingRecipeData> CraftingRecipeList;
    }

    [System.Serializable]
    public struct CraftingRecipeData
    {
        public string RecipeId;
        public CraftingItemData CraftedItem;
        /// <summary>
        /// Items and quantities consumed to produce CraftedItem under this RecipeId.
        /// </summary>
        public List<CraftingItemData> RequiredItems;
    }

    [System.Serializable]
    public struct CraftingItemData
    {
        public string ItemId;
        public int Qty;
    }

    [Serializable]
    public struct ItemConversionRequest
    {
        public string FromItemId;
        public string ToItemId;
        public int Qty;
    }

#region Chest

    [System.Serializable]
    public struct ChestSaveRequest
    {
        public List<ChestData> ChestData;
    }

    public struct ChestsResponse
    {
        public List<ChestData> ChestData;
    }

#endregion

#region Inventory
    [Serializable]
    public struct InventoryDataResponse
    {
        public List<ItemInventoryEntry> Inventory;
    }

    [Serializable]
    public struct InventoryDataSaveRequest
    {
        /// <summary>
        /// Whole inventory list to save, the same shape InventoryDataResponse returns.
        /// </summary>
        public List<ItemInventoryEntry> Inventory;
    }

    [System.Serializable]
    public struct ConsumeInventoryItemRequest
    {
        public string ItemId;
        /// <summary>
        /// Number of ItemId to consume; the response reports an ItemQty for the same item id.
        /// </summary>
        public int ConsumeQty;
    }

    [System.Serializable]
    public struct ConsumeInventoryItemResponse
    {
        public string ItemId;
        public int ItemQty;
    }
#endregion

#region Currency
    [System.Serializable]
    public struct BuyGemItemRequest
    {
        public string ItemId;
    }

    [System.Serializable]
    public struct BuyCashItemRequest
    {
        public string ItemId;
    }
#endregion

#region Achievement
    /// <summary>
    /// Achievement status, where NONE is an alias for UNKNOWN and both are zero, so a
    /// default-initialized value reads as either name.
    /// </summary>
    public enum AchievementStatusEnum
    {
        UNKNOWN = 0,
        NONE = UNKNOWN,
        LOCKED = 1,
        STARTED = 2,
        COMPLETED = 3,
        REWARDED = 4,
        EXPIRED = 5
    }

    [System.Serializable]
    public struct AchievementClaimRequest
    {
        public string AchievementId;
    }

    public struct AchievementClaimResponse
    {
        public AchievementData AchievementData;
    }

    [System.Serializable]
    public struct AchievementDataSaveRequest
    {
        public List<AchievementData> Achievements;
    }

    public struct AchievementProgressInfoResponse
    {
        public IList<AchievementData> ProgressionInfo;
    }

    [System.Serializable]
    public struct AchievementProgressUpdateRequest
    {
        /// <summary>
        /// AchievementId names the achievement whose Progress and Status this request records.
        /// </summary>
        public string AchievementId;
        public int Progress;
        public AchievementStatusEnum Status;
    }

    public struct AchievementProgressUpdateResponse
    {
        public AchievementData AchievementData;
    }

#endregion

#region Ftue
    /// <summary>
    /// Ftue status, where STARTED is zero, so an uninitialized Status reads as STARTED.
    /// </summary>
    public enum FtueStatusEnum
    {
        STARTED = 0,
        COMPLETED = 1
    }

    public struct FtueProgressInfoResponse
    {
        /// <summary>
        /// Saved progress for each Ftue id, followed by id lists of disabled triggers, board
        /// triggers, triggered abilities and triggered match effects.
        /// </summary>
        public IList<FtueData> ProgressionInfo;
        public IList<string> DisabledTriggers;
        public IList<string> BoardTriggers;
        public IList<string> TriggeredAbilities;
        public IList<string> TriggeredMatchedEffects;
    }

    public struct FtueProgressUpdateRequest
    {
        public string FtueId;
        public FtueStatusEnum Status;
    }

    public struct FtueProgressUpdateResponse
    {
        public FtueData FtueData;
    }

    public struct FtueBoardTriggersResponse
    {
        public IList<string> TriggerIds;
    }

    public struct FtueDisableTriggerRequest
    {
        public string TriggerId;
    }

    public struct FtueDisableBoardTriggersRequest
    {
        /// <summary>
        /// The request and response for disabling board triggers both carry a list of trigger ids.
        /// </summary>
        public IList<string> TriggerIds;
    }

    public struct FtueDisableBoardTriggersResponse
    {
        public IList<string> TriggerIds;
    }

    public struct FtueTriggeredAbilityUpdateRequest
    {
        public string AbilityId;
    }

    public struct FtueTriggeredMatchEffectUpdateRequest
    {
        public string MatchEffectId;
    }

#endregion

#region Collectibles
    [Serializable]
    public struct CollectibleZoneDataResponse
    {
        /// <summary>
        /// The response carries a list of collectible ids and a NextRefreshTime stored as a long.
        /// </summary>
        public List<string> CollectibleList;
        public long NextRefreshTime;
    }

    [Serializable]
    public struct CollectibleZoneDataRequest
    {
        public int ZoneId;
    }

    [Serializable]
    public struct CollectCollectibleRequest
    {
        /// <summary>
        /// ZoneId and CollectibleId together identify which collectible to collect.
        /// </summary>
        public int ZoneId;
        public string CollectibleId;
    }
#endregion

#region Daily
    public struct DailiesResponse
    {
        /// <summary>
        /// Dailies reuse AchievementData entries instead of a type of their own.
        /// </summary>
        public List<AchievementData> AchievementData;
    }
#endregion
}
