/*
 * Spawns pooled ItemFly animations that carry an item icon from where it was earned to the
 * matching HUD element. While enabled, LogAction listens to dispatched actions and reacts to
 * craft, purchase and achievement-claim notifications; OnCollectCollectible and OnChestClaim are
 * called directly. Start points come from the RectTransformRegistry by recipe, bundle, achievement
 * or reward id, and GetEndTransform picks the destination from the item's tag or id. No animation
 * plays when either end is not registered.
 */
using JetBrains.Annotations;
using System;
using System.Linq;
using UnityEngine;

public class ItemFlyManager : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private RectTransformRegistry rectTransformRegistry;
    [NotNull]
    [SerializeField]
    private ItemFly itemFlyPrefab;
    [NotNull]
    [SerializeField]
    private UIType craftingType;
    [NotNull]
    [SerializeField]
    private UIType inventoryType;
    [NotNull]
    [SerializeField]
    private UIType petType;
    [NotNull]
    [SerializeField]
    private UIType gemType;
    [NotNull]
    [SerializeField]
    private UIType coinType;
    [NotNull]
    [SerializeField]
    private UIType petFoodType;
    [NotNull]
    [SerializeField]
    private UIType keyType;
    [NotNull]
    [SerializeField]
    private AchievementCollection achievementCollection;

    private void OnEnable()
    {
        // Null-conditional, so nothing is hooked if the event does not exist at enable time;
        // OnDisable mirrors this on removal.
        Dispatcher.ActionEvent?.AddListener(LogAction);

    }

    private void OnDisable()
    {
        Dispatcher.ActionEvent?.RemoveListener(LogAction);
    }

    private void LogAction(Type actionType, IAction action)
    {
        // Crafted items always fly to the inventory slot instead of going through GetEndTransform.
        if (action is NotificationItemCraft NotificationClaimHarvest)
        {
            if (rectTransformRegistry.CraftingRectTransform.TryGetValue(NotificationClaimHarvest.RecipeId, out RectTransform start))
            {
                if (rectTransformRegistry.UITypeTransform.TryGetValue(inventoryType, out RectTransform end))
                {
                    ItemFly itemFly = PoolManager.Spawn(itemFlyPrefab.transform, transform).GetComponent<ItemFly>();
                    itemFly.Play(NotificationClaimHarvest.ItemObject.Icon, start.transform.position, end.transform.position);
                }
            }
        }
        else if (action is NotificationItemBought NotificationItemBought)
        {
            // Purchases start at the bought bundle's transform and end wherever GetEndTransform
            // places the obtained item.
            if (rectTransformRegistry.ShopRectTransform.TryGetValue(NotificationItemBought.BundleId, out RectTransform start))
            {
                GetEndTransform(NotificationItemBought.ObtainedItemObject, out RectTransform end);
                if (end != null)
                {
                    ItemFly itemFly = PoolManager.Spawn(itemFlyPrefab.transform, transform).GetComponent<ItemFly>();
                    itemFly.Play(NotificationItemBought.ObtainedItemObject.Icon, start.transform.position, end.transform.position);
                }
            }
        }
        else if (action is NotificationClearUnlockables clearUnlockables)
        {
            // Only achievement-claim topics animate; other cleared notifications are ignored.
            if (clearUnlockables.Topic == NotificationBadgeTopic.NEW_ACHIEVEMENT_CLAIM)
            {
                Achievement achievement = achievementCollection.Achievements.FirstOrDefault(x => x.AchievementObject.AchievementId == clearUnlockables.NotificationId);
                if (achievement != null)
                {
                    // Reads the rewards of the level just claimed: Level 3 reads index 2, and
                    // Level 0 or 1 both read index 0. Only the first reward without the trophy tag
                    // is animated.
                    RewardData rewardData = achievement.AchievementObject.Rewards(Mathf.Max(0, achievement.Level - 1)).FirstOrDefault(x => !x.ItemObject.ContainsTag(Boot.Instance.AchievementSystem.trophyTag));
                    if (rewardData != null)
                    {
                        // A missing start stays null through TryGetValue, and the check below
                        // handles that.
                        rectTransformRegistry.AchievementRectTransform.TryGetValue(clearUnlockables.NotificationId, out RectTransform start);
                        GetEndTransform(rewardData.ItemObject, out RectTransform end);
                        if (start != null && end != null)
                        {
                            ItemFly itemFly = PoolManager.Spawn(itemFlyPrefab.transform, transform).GetComponent<ItemFly>();
                            itemFly.Play(rewardData.ItemObject.Icon, start.transform.position, end.transform.position);
                        }
                    }
                }
            }
        }
    }

    public void OnCollectCollectible(Collectible collectible)
    {
        ItemScriptableObject item = Boot.Instance.ItemSystem.GetItem(collectible.CollectibleId);
        if (rectTransformRegistry.UITypeTransform.TryGetValue(inventoryType, out RectTransform end))
        {
            ItemFly itemFly = PoolManager.Spawn(itemFlyPrefab.transform, transform).GetComponent<ItemFly>();
            // The icon starts at the collectible's own icon transform, so the start needs no
            // registry lookup.
            itemFly.Play(item.Icon, collectible.IconTransform.position, end.transform.position);
        }
    }

    public void OnChestClaim(Chest chest)
    {
        RewardObject rewardObject = RewardSystem.GetRewardObject(chest.RewardId);
        if (rewardObject == null) return;
        // Each reward entry can launch its own animation, provided its item id has a registered
        // start.
        foreach (var reward in rewardObject.RewardData)
        {
            ItemScriptableObject item = Boot.Instance.ItemSystem.GetItem(reward.ItemObject.ItemId);
            if (item != null && rectTransformRegistry.RewardRectTransform.TryGetValue(reward.ItemObject.ItemId, out RectTransform start))
            {
                GetEndTransform(item, out RectTransform end);
                if (end != null)
                {
                    ItemFly itemFly = PoolManager.Spawn(itemFlyPrefab.transform, transform).GetComponent<ItemFly>();
                    itemFly.Play(item.Icon, start.transform.position, end.transform.position);
                }
                // The start entry is removed once used, whether or not an end was found, so it
                // cannot fire again until it is registered anew.
                rectTransformRegistry.RewardRectTransform.Remove(reward.ItemObject.ItemId);
            }
        }
    }

    /// <summary>
    /// Checks run in order: the pet tag first, then the specific currency, key and gem ids, with
    /// the inventory slot as the fallback. A UI type with no registered transform leaves end null.
    /// </summary>
    private void GetEndTransform(ItemScriptableObject itemObject, out RectTransform end)
    {
        if (itemObject.ContainsTag(Boot.Instance.ItemSystem.PetTag))
            rectTransformRegistry.UITypeTransform.TryGetValue(petType, out end);
        else if (itemObject.ItemId == Boot.Instance.ItemSystem.SoftCurrency1Id)
            rectTransformRegistry.UITypeTransform.TryGetValue(petFoodType, out end);
        else if (itemObject.ItemId == Boot.Instance.ItemSystem.SoftCurrency2Id)
            rectTransformRegistry.UITypeTransform.TryGetValue(coinType, out end);
        else if (itemObject.ItemId == Boot.Instance.ItemSystem.KeyId)
            rectTransformRegistry.UITypeTransform.TryGetValue(keyType, out end);
        else if (itemObject.ItemId == Boot.Instance.ItemSystem.GemId)
            rectTransformRegistry.UITypeTransform.TryGetValue(gemType, out end);
        else
            rectTransformRegistry.UITypeTransform.TryGetValue(inventoryType, out end);
    }
}
