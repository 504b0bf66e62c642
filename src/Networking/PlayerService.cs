/*
 * Client-side request API for player data. Each Request method wraps its arguments in a request
 * payload and hands it to Networking.Send, returning the reply as an IMessage whose Payload the
 * caller casts to the matching response type. Nothing is sent until the caller subscribes, and
 * each subscription sends the request again. Networking must be assigned before any call, or the
 * call throws NullReferenceException. The [Button] methods let the Odin inspector fire a request
 * and log the reply.
 */
using System;
using System.Collections.Generic;
using NetworkMessages;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

namespace Networking
{
    public class PlayerService
    {
        /// <summary>
        /// GameServer assigns this when it builds its shared instance.
        /// </summary>
        public INetworking Networking { get; set; }

        /// <summary>
        /// Sends an empty save request with no player data; compare RequestPlayerSaveData.
        /// </summary>
        public IObservable<IMessage> RequestSavePlayerData()
        {
            return Networking.Send(new SavePlayerDataRequest());
        }

        [Button]
        private void TestRequestCollectible()
        {
            RequestCollectibleDataForZone(1).Subscribe(Debug.Log);
        }

        public IObservable<IMessage> RequestCollectibleDataForZone(int zoneId)
        {
            return Networking.Send(new CollectibleZoneDataRequest
            {
                ZoneId = zoneId
            });
        }

        /// <summary>
        /// Sends both ids in one request; zoneId takes the same int form as in
        /// RequestCollectibleDataForZone.
        /// </summary>
        public IObservable<IMessage> RequestCollectCollectible(int zoneId, string collectibleId)
        {
            return Networking.Send(new CollectCollectibleRequest
            {
                ZoneId = zoneId,
                CollectibleId = collectibleId
            });
        }

        public IObservable<IMessage> RequestCraftingRecipes()
        {
            return Networking.Send(new CraftingRecipesRequest());
        }

        /// <summary>
        /// The reply payload is a CraftItemRecipeResponse holding the crafted item id and quantity,
        /// as TestRequestCraftItem reads it.
        /// </summary>
        public IObservable<IMessage> RequestCraftRecipe(string recipeId)
        {
            return Networking.Send(new CraftItemRecipeRequest
            {
                RecipeId = recipeId
            });
        }

        public IObservable<IMessage> RequestShopItems()
        {
            return Networking.Send(new ShopItemsRequest());
        }

        /// <summary>
        /// Pairs with RequestRedeemFreeItem below.
        /// </summary>
        public IObservable<IMessage> RequestRedeemedFreeItems()
        {
            return Networking.Send(new RedeemedFreeItemsRequest());
        }

        public IObservable<IMessage> RequestRedeemFreeItem(string itemId)
        {
            return Networking.Send(new RedeemFreeItemRequest { ItemId = itemId });
        }

        /// <summary>
        /// Each buy or redeem method sends only the item id; no price or currency check is made
        /// here.
        /// </summary>
        public IObservable<IMessage> RequestBuyGemItem(string itemId)
        {
            return Networking.Send(new BuyGemItemRequest { ItemId = itemId });
        }

        public IObservable<IMessage> RequestBuyCashItem(string itemId)
        {
            return Networking.Send(new BuyCashItemRequest { ItemId = itemId });
        }

        /// <summary>
        /// quantity is sent as ConsumeQty with no range check here, so zero or negative values go
        /// out unchanged.
        /// </summary>
        public IObservable<IMessage> RequestConsumeItem(string itemId, int quantity)
        {
            return Networking.Send(new ConsumeInventoryItemRequest
            {
                ItemId = itemId,
                ConsumeQty = quantity
            });
        }

        [Button]
        void TestRequestCraftItem(string recipeId)
        {
            RequestCraftRecipe(recipeId).Subscribe(message =>
            {
                var payload = (CraftItemRecipeResponse) message.Payload;
                Debug.LogFormat("Crafted item {0} qty {1} at {2}", payload.CraftedItemId, payload.CraftedItemQty,
                    message.ErrorCode);
            });
        }

        [Button]
        private void TestRequestPetData()
        {
            RequestPetData().Subscribe(message =>
            {
                var typedPayload = (PetDataResponse) message.Payload;
                foreach (var t in typedPayload.PetDataList)
                {
                    Debug.LogFormat("Pet data {0}", t);
                }
            });
        }

        [Button]
        private void TestRequestCapturePet(string playerObjectId, int level)
        {
            RequestCapturePet(playerObjectId, level).Subscribe(message =>
            {
                var typedPayload = (PetCaptureResponse) message.Payload;
                Debug.LogFormat("Pet data {0}", typedPayload.PetData);
            });
        }

        public IObservable<IMessage> RequestPetData()
        {
            return Networking.Send(new PetDataRequest());
        }

        /// <summary>
        /// Sends the object id and level as given; the reply payload is a PetCaptureResponse, as
        /// the test above reads it.
        /// </summary>
        public IObservable<IMessage> RequestCapturePet(string playerObjectId, int level)
        {
            return Networking.Send(new PetCaptureRequest
            {
                PlayerObjectId = playerObjectId,
                Level = level
            });
        }

        public IObservable<IMessage> RequestReleasePet(string petId)
        {
            return Networking.Send(new PetReleaseRequest
            {
                PetId = petId
            });
        }

        [Button]
        private void TestRequestInventory()
        {
            RequestInventory().Subscribe(message =>
            {
                var typedPayload = (InventoryDataResponse) message.Payload;
                foreach (var t in typedPayload.Inventory)
                {
                    Debug.LogFormat("Item Inventory {0} Qty {1}", t.ItemId, t.Qty);
                }
            });
        }

        public IObservable<IMessage> RequestInventory()
        {
            return Networking.Send(new InventoryDataRequest());
        }

        /// <summary>
        /// The request holds the list by reference. Send builds the message at call time but
        /// delivers it only on subscription, so edits made to the list before subscribing change
        /// what is sent.
        /// </summary>
        public IObservable<IMessage> RequestInventorySave(List<ItemInventoryEntry> inventory)
        {
            return Networking.Send(new InventoryDataSaveRequest()
            {
                Inventory = inventory
            });
        }

        /// <summary>
        /// Sends petId beside the whole PetData object; the two are not checked against each other
        /// here.
        /// </summary>
        public IObservable<IMessage> RequestPetSave(string petId, PetData petData)
        {
            return Networking.Send(new PetDataSaveRequest {PetId = petId, PetData = petData});
        }

        public IObservable<IMessage> RequestRollTraitPet(string petId)
        {
            return Networking.Send(new PetRollTraitRequest {PetId = petId});
        }

        /// <summary>
        /// Sends xp unchanged, with no range check.
        /// </summary>
        public IObservable<IMessage> RequestUpdateXpPet(string petId, int xp)
        {
            return Networking.Send(new PetUpdateXpRequest {PetId = petId, Xp = xp});
        }

        public IObservable<IMessage> RequestLevelUpPet(string petId)
        {
            return Networking.Send(new PetLevelUpRequest {PetId = petId});
        }

        public IObservable<IMessage> RequestPlayerData()
        {
            return Networking.Send(new PlayerDataRequest());
        }

        /// <summary>
        /// Sends the full player record, unlike RequestSavePlayerData, which sends an empty
        /// request.
        /// </summary>
        public IObservable<IMessage> RequestPlayerSaveData(PlayerData playerData)
        {
            return Networking.Send(new PlayerDataSaveRequest()
            {
                PlayerData = playerData
            });
        }

        /// <summary>
        /// Sends the award list as given; an empty or null list is not filtered here.
        /// </summary>
        public IObservable<IMessage> RequestAwardItems(List<AwardData> awardList)
        {
            return Networking.Send(new AwardItemsRequest()
            {
                AwardList = awardList
            });
        }

        /// <summary>
        /// Saves a batch of AchievementData records in one request, held by reference as in the
        /// inventory save.
        /// </summary>
        public IObservable<IMessage> RequestAchievementSave(List<AchievementData> achievements)
        {
            return Networking.Send(new AchievementDataSaveRequest
            {
                Achievements = achievements
            });
        }

        public IObservable<IMessage> RequestAchievements()
        {
            return Networking.Send(new AchievementProgressInfoRequest());
        }

        /// <summary>
        /// Updates one achievement's progress and status without sending the whole record.
        /// </summary>
        public IObservable<IMessage> RequestAchievementProgressUpdate(string achievementId, int progress,
            AchievementStatusEnum status)
        {
            return Networking.Send(new AchievementProgressUpdateRequest
            {
                AchievementId = achievementId,
                Progress = progress,
                Status = status
            });
        }

        public IObservable<IMessage> RequestAchievementClaimReward(string achievementId)
        {
            return Networking.Send(new AchievementClaimRequest()
            {
                AchievementId = achievementId
            });
        }

        public IObservable<IMessage> RequestDailies()
        {
            return Networking.Send(new DailiesRequest());
        }

        public IObservable<IMessage> RequestChests()
        {
            return Networking.Send(new ChestsRequest());
        }

        /// <summary>
        /// Sends the whole chest list in one request, held by reference until it is sent.
        /// </summary>
        public IObservable<IMessage> RequestChestSave(List<ChestData> chestData)
        {
            return Networking.Send(new ChestSaveRequest
            {
                ChestData = chestData
            });
        }

        /// <summary>
        /// Sends the source id, target id and qty in one request, unchecked.
        /// </summary>
        public IObservable<IMessage> RequestItemConverson(string fromId, string toId, int qty)
        {
            return Networking.Send(new ItemConversionRequest
            {
                FromItemId = fromId,
                ToItemId = toId,
                Qty = qty
            });
        }

        public IObservable<IMessage> RequestFtues()
        {
            return Networking.Send(new FtueProgressInfoRequest());
        }

        /// <summary>
        /// Sends one Ftue id and its new status.
        /// </summary>
        public IObservable<IMessage> RequestFtueProgressUpdate(string ftueId, FtueStatusEnum status)
        {
            return Networking.Send(new FtueProgressUpdateRequest
            {
                FtueId = ftueId,
                Status = status
            });
        }

        public IObservable<IMessage> RequestFtueDisableTrigger(string triggerId)
        {
            return Networking.Send(new FtueDisableTriggerRequest
            {
                TriggerId = triggerId
            });
        }

        /// <summary>
        /// Batch form of RequestFtueDisableTrigger that sends all the ids in one request.
        /// </summary>
        public IObservable<IMessage> RequestFtueDisableBoardTriggers(List<string> triggerIds)
        {
            return Networking.Send(new FtueDisableBoardTriggersRequest
            {
                TriggerIds = triggerIds
            });
        }

        public IObservable<IMessage> RequestFtueTriggeredAbility(string abilityId)
        {
            return Networking.Send(new FtueTriggeredAbilityUpdateRequest
            {
                AbilityId = abilityId
            });
        }

        public IObservable<IMessage> RequestFtueTriggeredMatchEffect(string effectId)
        {
            return Networking.Send(new FtueTriggeredMatchEffectUpdateRequest
            {
                MatchEffectId = effectId
            });
        }

        public IObservable<IMessage> RequestFtueBoardTriggers()
        {
            return Networking.Send(new FtueBoardTriggersRequest());
        }

        public IObservable<IMessage> RequestSpawnProgression()
        {
            return Networking.Send(new SpawnProgressDataRequest());
        }

        /// <summary>
        /// Sends one ZoneDictionary, the value type of SpawnDictionary, under zoneId, so each zone
        /// is saved on its own.
        /// </summary>
        public IObservable<IMessage> RequestZoneSpawnProgressionSave(string zoneId, ZoneDictionary zoneProgressionData)
        {
            return Networking.Send(new ZoneSpawnProgressDataSaveRequest
            {
                ZoneId = zoneId,
                ZoneProgressionData = zoneProgressionData
            });
        }
    }
}
