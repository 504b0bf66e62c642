/*
 * Turns reward definitions into server award requests and, once the server replies, refreshes the
 * local item and pet collections. Both paths take their quantities from GetRewardedQty. Award
 * leaves XP rewards out; AwardPetXp grants the XP item and then sends an XP update for each of the
 * three pet slots.
 */
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using Networking;
using UniRx;
using UnityEngine;

[CreateAssetMenu(menuName = "Systems/AwardSystem")]
public class AwardSystem : ScriptableObject
{
    [SerializeField] private ItemCollection itemCollection;
    [SerializeField] private PetCollection petCollection;

    /// <summary>
    /// Reads the quantity for this level from the progression curve and falls back to the fixed Qty
    /// only when the curve gives 0. For example, a curve value of 0 at level 3 with Qty 5 returns
    /// 5, and a curve value of 12 returns 12. When ItemObject is missing, it logs an error and
    /// returns 0.
    /// </summary>
    public int GetRewardedQty(RewardData data, int level)
    {
        if (data.ItemObject == null)
        {
            Debug.LogError("Invalid reward data found");
            return 0;
        }
        
        var qty = data.ProgressionValue.GetValue(level);
        if (qty == 0)
            qty = data.Qty;

        return qty;
    }

    public void AwardPetXp(RewardData xpRewardData, int enemyLevel)
    {
        var xpQty = GetRewardedQty(xpRewardData, enemyLevel);
        var transactionData = new AwardData() { ItemId = xpRewardData.ItemObject.ItemId, ItemQty = xpQty };
        var playerService = GameServer.GetPlayerService();
        // The pet updates start only inside this callback, so they run after the award request has
        // replied. Zip then waits for one reply from each of the three slot requests before it
        // refreshes the pet collection.
        playerService.RequestAwardItems( new List<AwardData> { transactionData })
            .Subscribe(message => 
           {
               playerService.RequestUpdateXpPet(Boot.Instance.GameStore.Pet1.Reference.Value?.PlayerId, xpQty)
                   .Zip(playerService.RequestUpdateXpPet(Boot.Instance.GameStore.Pet2.Reference.Value?.PlayerId, xpQty),
                   playerService.RequestUpdateXpPet(Boot.Instance.GameStore.Pet3.Reference.Value?.PlayerId, xpQty),
                   (pet1Data, pet2Data, pet3Data) => new { })
                   .Subscribe(_ => petCollection.Refresh());
           });
    }

    public void Award(IReadOnlyList<RewardData> rewards, int level)
    {
        var awardList = rewards
            .Where(reward => reward.ItemObject.ItemId != Boot.Instance.ItemSystem.XpId)
            .Select(reward =>
                new AwardData() 
                    { ItemId = reward.ItemObject.ItemId, ItemQty = GetRewardedQty(reward, level) }).ToList();

        // An empty list sends no request and raises no notifications.
        if (awardList.Count > 0)
        {
            GameServer.GetPlayerService().RequestAwardItems(awardList)
                .Subscribe(message =>
                {
                    itemCollection.Refresh();
                    petCollection.Refresh();
                    // After both collections are refreshed, one item-received notification is
                    // dispatched for each awarded entry.
                    foreach (var award in awardList)
                    {
                        Dispatcher.Dispatch<NotificationSimulation, NotificationAction>(
                            Boot.Instance.GameStore.notificationSimulationState, 
                            new NotificationItemReceive
                            {
                                ItemObject = Boot.Instance.ItemSystem.GetItem(award.ItemId),
                                Qty = award.ItemQty
                            });
                    }
                });
        }
    }
}
