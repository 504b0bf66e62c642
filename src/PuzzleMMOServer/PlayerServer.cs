/*
 * Routes each incoming player request to a game service and publishes the reply through
 * OnMessageSent, tagged with the request's CorrelationId so the caller can pair request and reply.
 * ReceiveMessage tests the payload's runtime type along an if/else chain, calls the service and
 * stores a response object; the finally block then sends it with the error code left by the try or
 * catch blocks. Service exceptions become an ErrorMessageResponse that carries the
 * PuzzleException's code, or Failure for any other exception. Saving player data is the one
 * asynchronous case: its reply comes later from a database subscription held in
 * compositeDisposable.
 */
using System;
using NetworkMessages;
using UnityEngine;
using UniRx;

namespace PuzzleMMOServer
{
    public class PlayerServer : IServer 
    {
        /// <summary>
        /// Every reply, synchronous or asynchronous, goes through this subject, so a listener must
        /// subscribe before requests arrive. Because the setter is public, replacing the subject
        /// detaches everyone subscribed to the old one.
        /// </summary>
        public Subject<IMessage> OnMessageSent { get; set; } = new Subject<IMessage>();

        /// <summary>
        /// Only the collectible zone lookup and the two crafting requests use these instance
        /// services; every other branch calls static services.
        /// </summary>
        private readonly CollectibleService collectibleService = new CollectibleService();
        private readonly CraftingService craftingService = new CraftingService();

        /// <summary>
        /// Holds the subscriptions made for asynchronous database saves. Disposing it stops any
        /// save reply that has not been sent yet.
        /// </summary>
        private CompositeDisposable compositeDisposable = new CompositeDisposable();

        public void ReceiveMessage(IMessage message)
        {
            // Stays Success unless a catch block replaces it; the asynchronous save path picks its
            // own code inside its callbacks.
            var errorCode = ErrorCode.Success;
            // Null here means the finally block sends nothing. It stays null when no branch
            // matches the payload type, so such requests get no reply at all. It also stays null
            // for the save request, whose reply is sent from its own callbacks.
            object responsePayload = null;
            
            try
            {
                // Each branch tests the runtime type and then casts, so only the first matching
                // branch runs for a given payload.
                if (message.Payload is CollectibleZoneDataRequest)
                {
                    var collectibleRequest = (CollectibleZoneDataRequest) message.Payload;
                    var collectibleIds = collectibleService.GetCollectibleForZone(collectibleRequest.ZoneId);
                    // The refresh time comes from the static CollectibleService, while the id list
                    // comes from the instance field, and both are keyed by the same ZoneId.
                    var refreshTimer = CollectibleService.GetRefreshTimer(collectibleRequest.ZoneId);
                    responsePayload = new CollectibleZoneDataResponse()
                    {
                        CollectibleList = collectibleIds,
                        NextRefreshTime = refreshTimer,
                    };
                }
                else if (message.Payload is CollectCollectibleRequest)
                {
                    var collectCollectibleRequest = (CollectCollectibleRequest) message.Payload;
                    // Nothing is returned, so the empty response is the success signal; a refusal
                    // can only reach the client as an exception turned into an
                    // ErrorMessageResponse.
                    CollectibleService.CollectCollectible(collectCollectibleRequest.ZoneId, collectCollectibleRequest.CollectibleId);
                    responsePayload = new CollectCollectibleResponse {};
                }
                else if (message.Payload is CraftItemRecipeRequest)
                {
                    var craftItemRequest = (CraftItemRecipeRequest) message.Payload;
                    var response = new CraftItemRecipeResponse {};
                    var itemEntry = craftingService.CraftItem(craftItemRequest.RecipeId);
                    // When CraftItem returns null, the response is still sent, with CraftedItemId
                    // and CraftedItemQty left at their defaults, so the client must check them
                    // rather than rely on an error code.
                    if (itemEntry != null)
                    {
                        response.CraftedItemId = itemEntry.Value.Item.ItemId;
                        response.CraftedItemQty = itemEntry.Value.Qty;

                    }
                    responsePayload = response;
                }
                else if (message.Payload is ConsumeInventoryItemRequest)
                {
                    var consumeRequest = (ConsumeInventoryItemRequest) message.Payload;
                    var response = new ConsumeInventoryItemResponse {};
                    // The requested ItemId is echoed back so the client can match the quantity
                    // Consume returns to the right item.
                    response.ItemId = consumeRequest.ItemId;
                    var qty = InventoryService.Consume(consumeRequest.ItemId, consumeRequest.ConsumeQty);
                    response.ItemQty = qty;
                    responsePayload = response;
                }
                else if (message.Payload is CraftingRecipesRequest)
                {
                    responsePayload = new CraftingRecipesResponse()
                    {
                        CraftingRecipeList = craftingService.GetCraftingRecipeData(),
                    };
                }
                else if (message.Payload is ShopItemsRequest)
                {
                    responsePayload = new ShopItemsResponse()
                    {
                        ShopItems = ShopService.GetShopData(),
                    };
                }
                else if (message.Payload is RedeemedFreeItemsRequest)
                {
                    responsePayload = new RedeemedFreeItemsResponse()
                    {
                        RedeemedFreeItems = ShopService.GetRedeemedFreeItems(),
                    };
                }
                else if (message.Payload is RedeemFreeItemRequest)
                {
                    var request = (RedeemFreeItemRequest) message.Payload;
                    responsePayload = new RedeemFreeItemResponse()
                    {
                        LastRedeemedAt = ShopService.RedeemFreeItem(request.ItemId),
                    };
                }
                else if (message.Payload is BuyGemItemRequest)
                {
                    var request = (BuyGemItemRequest) message.Payload;
                    // The gem cost and the bundle are both handled inside BuyGemItem; a failure
                    // there arrives here as an exception and becomes an error reply.
                    ShopService.BuyGemItem(request.ItemId);
                    responsePayload = new BuyGemItemResponse {};
                }
                else if (message.Payload is BuyCashItemRequest)
                {
                    var request = (BuyCashItemRequest) message.Payload;
                    ShopService.BuyCashItem(request.ItemId);
                    responsePayload = new BuyCashItemResponse {};
                }
                else if (message.Payload is PetDataRequest)
                {
                    responsePayload = new PetDataResponse()
                    {
                        PetDataList = PetService.GetPetData(),
                        DefaultPetData = PetInventory.DefaultData,
                    };
                }
                else if (message.Payload is PetCaptureRequest)
                {
                    var request = (PetCaptureRequest) message.Payload;
                    responsePayload = new PetCaptureResponse()
                    {
                        PetData = PetService.CapturePet(request.PlayerObjectId, request.Level),
                    };
                }
                else if (message.Payload is PetReleaseRequest)
                {
                    var request = (PetReleaseRequest) message.Payload;
                    responsePayload = new PetReleaseResponse()
                    {
                        SoftCurrencyQty = PetService.ReleasePet(request.PetId),
                        PetId = request.PetId
                    };
                }
                else if (message.Payload is InventoryDataRequest)
                {
                    responsePayload = new InventoryDataResponse()
                    {
                        Inventory = InventoryService.GetInventory(),
                    };
                }
                else if (message.Payload is InventoryDataSaveRequest)
                {
                    var request = (InventoryDataSaveRequest) message.Payload;
                    InventoryService.SaveInventory(request.Inventory);
                    responsePayload = new InventoryDataResponse {};
                }
                else if (message.Payload is PetDataSaveRequest)
                {
                    var request = (PetDataSaveRequest) message.Payload;
                    PetService.SavePet(request.PetId, request.PetData);
                    responsePayload = new PetDataSaveResponse() {};
                    
                }
                else if (message.Payload is PlayerDataRequest)
                {
                    responsePayload = new PlayerDataResponse()
                    {
                        PlayerData = PlayerDataService.GetPlayerData(),
                    };
                }
                else if (message.Payload is PlayerDataSaveRequest)
                {
                    var dataRequest = (PlayerDataSaveRequest) message.Payload;
                    PlayerDataService.SavePlayerData(dataRequest.PlayerData);
                    responsePayload = new PlayerDataSaveResponse() { };
                }
                else if (message.Payload is PetRollTraitRequest)
                {
                    var request = (PetRollTraitRequest) message.Payload;
                    var response = new PetRollTraitResponse {};
                    // The pet data is returned in the response so the client can replace its copy
                    // with the server's version after the roll.
                    response.PetData = PetService.RollPetTrait(request.PetId);
                    responsePayload = response;
                }
                else if (message.Payload is PetUpdateXpRequest)
                {
                    var request = (PetUpdateXpRequest) message.Payload;
                    var response = new PetUpdateXpResponse {};
                    // The updated pet comes back in the response, so the client reads the server's
                    // resulting XP rather than working it out itself.
                    response.PetData = PetService.UpdateXpPet(request.PetId, request.Xp);
                    responsePayload = response;
                }
                else if (message.Payload is PetLevelUpRequest)
                {
                    var request = (PetLevelUpRequest) message.Payload;
                    var response = new PetLevelUpResponse {};
                    response.PetData = PetService.LevelUpPet(request.PetId);
                    responsePayload = response;
                }
                else if (message.Payload is AwardItemsRequest)
                {
                    var request = (AwardItemsRequest) message.Payload;
                    var response = new AwardItemsResponse {};
                    // The response carries no data; its only purpose is to confirm the award
                    // completed without an exception.
                    InventoryService.AwardItems(request.AwardList);
                    responsePayload = response;
                }
                else if (message.Payload is AchievementDataSaveRequest)
                {
                    var request = (AchievementDataSaveRequest) message.Payload;
                    AchievementService.SaveAchievement(request.Achievements);
                    responsePayload = new AchievementDataSaveResponse() { };
                }
                else if (message.Payload is AchievementProgressInfoRequest)
                {
                    var progRequest = (AchievementProgressInfoRequest) message.Payload;
                    responsePayload = new AchievementProgressInfoResponse()
                    {
                        ProgressionInfo = AchievementService.GetInventory(),
                    };
                }
                else if (message.Payload is AchievementProgressUpdateRequest)
                {
                    var progRequest = (AchievementProgressUpdateRequest) message.Payload;
                    responsePayload = new AchievementProgressUpdateResponse()
                    {
                        AchievementData = AchievementService.UpdateAchievementProgress(progRequest.AchievementId, progRequest.Progress, progRequest.Status),
                    };
                }
                else if (message.Payload is AchievementClaimRequest)
                {
                    var claimRequest = (AchievementClaimRequest) message.Payload;
                    responsePayload = new AchievementClaimResponse()
                    {
                        AchievementData = AchievementService.ClaimAchievementReward(claimRequest.AchievementId, null),
                    };
                }
                else if (message.Payload is DailiesRequest)
                {
                    var dailiesRequest = (DailiesRequest) message.Payload;
                    responsePayload = new DailiesResponse()
                    {
                        AchievementData = AchievementService.GetDailies(),
                    };
                }
                else if (message.Payload is ChestsRequest)
                {
                    responsePayload = new ChestsResponse()
                    {
                        ChestData = ChestService.GetChests(),
                    };
                }
                else if (message.Payload is ChestSaveRequest)
                {
                    var request = (ChestSaveRequest) message.Payload;
                    ChestService.SaveChests(request.ChestData);
                    responsePayload = new ChestSaveResponse() { };
                }
                else if (message.Payload is ItemConversionRequest)
                {
                    var request = (ItemConversionRequest) message.Payload;
                    InventoryService.ConvertItem(request.FromItemId, request.ToItemId, request.Qty);
                    responsePayload = new ItemConversionResponse() { };
                }
                else if (message.Payload is SavePlayerDataRequest)
                {
                    // The database save is asynchronous, so the reply is built inside the
                    // callbacks with the same CorrelationId. responsePayload stays null on this
                    // path, which keeps the finally block from sending a second reply. The
                    // subscription is added to compositeDisposable so that disposing it also stops
                    // the pending reply.
                    Singleton<Boot>.Instance.Database.Save().Subscribe(_ =>
                    {
                        SendMessage(
                            new NetworkMessage(
                                message.CorrelationId, 
                                new SavePlayerDataResponse(),
                                ErrorCode.Success
                                ));
                    }, ex =>
                    {
                        // This error callback repeats the two catch blocks below: a
                        // PuzzleException keeps its own ErrorCode, and any other exception is
                        // reported as Failure.
                        Debug.LogError(ex);
                        SendMessage(
                            new NetworkMessage(
                                message.CorrelationId,
                                new ErrorMessageResponse(),
                                ex is PuzzleException ? ((PuzzleException) ex).ErrorCode : ErrorCode.Failure
                                ));
                    }).AddTo(compositeDisposable);
                     
                }
                else if (message.Payload is FtueProgressInfoRequest)
                {
                    // One request returns all five FTUE collections together, so the client can
                    // restore its tutorial state in a single round trip.
                    responsePayload = new FtueProgressInfoResponse()
                    {
                        ProgressionInfo = FtueService.GetFtues(),
                        DisabledTriggers = FtueService.GetDisabledTriggers(),
                        BoardTriggers = FtueService.GetBoardTriggers(),
                        TriggeredAbilities = FtueService.GetTriggeredAbilities(),
                        TriggeredMatchedEffects = FtueService.GetTriggeredMatchEffects(),
                    };
                }
                else if (message.Payload is FtueProgressUpdateRequest)
                {
                    var progRequest = (FtueProgressUpdateRequest) message.Payload;
                    responsePayload = new FtueProgressUpdateResponse()
                    {
                        FtueData = FtueService.UpdateFtueProgress(progRequest.FtueId, progRequest.Status),
                    };
                }
                else if (message.Payload is FtueDisableTriggerRequest)
                {
                    var request = (FtueDisableTriggerRequest) message.Payload;
                    FtueService.UpdateDisabledTrigger(request.TriggerId);
                    responsePayload = new FtueDisableTriggerResponse() { };
                }
                
                else if (message.Payload is FtueDisableBoardTriggersRequest)
                {
                    var request = (FtueDisableBoardTriggersRequest) message.Payload;
                    responsePayload = new FtueDisableBoardTriggersResponse()
                    {
                        TriggerIds = FtueService.UpdateBoardTriggers(request.TriggerIds),
                    };
                    
                }
                else if (message.Payload is FtueBoardTriggersRequest)
                {
                    var request = (FtueBoardTriggersRequest) message.Payload;
                    responsePayload = new FtueBoardTriggersResponse()
                    {
                        TriggerIds = FtueService.GetBoardTriggers(),
                    };
                }
                else if (message.Payload is FtueTriggeredAbilityUpdateRequest)
                {
                    var request = (FtueTriggeredAbilityUpdateRequest) message.Payload;
                    FtueService.UpdateTriggeredAbility(request.AbilityId);
                    responsePayload = new FtueTriggeredAbilityUpdateResponse() { };
                }
                else if (message.Payload is FtueTriggeredMatchEffectUpdateRequest)
                {
                    var request = (FtueTriggeredMatchEffectUpdateRequest) message.Payload;
                    FtueService.UpdateTriggeredMatchEffect(request.MatchEffectId);
                    responsePayload = new FtueTriggeredMatchEffectUpdateResponse() { };
                }
                else if (message.Payload is SpawnProgressDataRequest)
                {
                    var request = (SpawnProgressDataRequest) message.Payload;
                    responsePayload = new SpawnProgressDataResponse()
                    {
                        SpawnDictionary = SpawnService.GetSpawnProgression(),
                    };
                }
                else if (message.Payload is ZoneSpawnProgressDataSaveRequest)
                {
                    var request = (ZoneSpawnProgressDataSaveRequest) message.Payload;
                    // The zone's progress is stored as a whole object; see
                    // SaveZoneSpawnProgression for how an existing zone entry is treated.
                    SpawnService.SaveZoneSpawnProgression(request.ZoneId, request.ZoneProgressionData);
                    responsePayload = new ZoneSpawnProgressDataSaveResponse() { };
                }
            }
            catch (PuzzleException ex)
            {
                Debug.LogError(ex);
                errorCode = ex.ErrorCode;
                responsePayload = new ErrorMessageResponse();
            }
            catch (Exception ex)
            {
                // Any other exception is logged and reported as Failure, so the caller still gets
                // a reply with the original CorrelationId.
                Debug.LogError(ex);
                errorCode = ErrorCode.Failure;
                responsePayload = new ErrorMessageResponse();
            }
            finally
            {
                // The finally block runs after success and after either catch, so every handled
                // request sends at most one reply from here.
                if (responsePayload != null)
                {
                    SendMessage(new NetworkMessage(message.CorrelationId, responsePayload, errorCode));
                }
            }
        }

        private void SendMessage(IMessage message)
        {
            // Subject.OnNext calls its observers synchronously, so subscribers handle the reply
            // before ReceiveMessage returns.
            OnMessageSent.OnNext(message);
        }

    }
}
