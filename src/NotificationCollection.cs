using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using NetworkMessages;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// OnNotify carries only the topic; the badge number comes from GetTopicCount.
/// </summary>
[Serializable]
public class NotificationEventTopic : UnityEvent<NotificationBadgeTopic>
{
}

/// <summary>
/// Holds the unlockable collections that delegate responsibility for loading/saving
/// their own collection.
///
/// This class will also monitor events that occur in the application and determine if they are relevant to add
/// a glint on that unlockable category.  It will then forward the glint to the appropriate UI that needs to
/// show the glint.
/// </summary>
[CreateAssetMenu(menuName = "Collection/NotificationCollection")]
public class NotificationCollection : SerializedScriptableObject
{
    /// <summary>
    /// Every mana a caught or awarded pet can have must be a key here. The lookups use the indexer,
    /// which throws KeyNotFoundException for a missing mana.
    /// </summary>
    [NotNull, SerializeField]
    private Dictionary<ManaScriptableObject, NotificationBadgeTopic> manaPetTopics =
        new Dictionary<ManaScriptableObject, NotificationBadgeTopic>();

    public NotificationEventTopic OnNotify { get; } = new NotificationEventTopic();

    [SerializeField]
    private UnlockableCollection petUnlockables;

    [SerializeField]
    private UnlockableCollection inventoryUnlockables;

    [SerializeField]
    private UnlockableCollection craftingUnlockables;

    [NotNull, SerializeField]
    private PetCollection petCollection;

    [NotNull, SerializeField]
    private AchievementCollection achievementCollection;
    
    [NotNull, SerializeField]
    private ShopItemCollection shopItemCollection;

    [NotNull, SerializeField]
    private ItemCollection itemCollection;

    /// <summary>
    /// Holds the Initialize subscriptions. They are cleared on every Initialize and on disable, so
    /// a repeat call does not stack subscriptions.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();

    /// <summary>
    /// Loads the three unlockable collections together. Only after all have loaded does it clear
    /// notifications for pet and item ids that no longer exist.
    /// </summary>
    public IObservable<Unit> LoadDatabase()
    {
        return Observable.WhenAll(
            petUnlockables.LoadDatabase(),
            inventoryUnlockables.LoadDatabase(),
            craftingUnlockables.LoadDatabase()
        ).ContinueWith(_ =>
        {
            // Take the unlockables list.
            // Only keep the pet ids that don't exist in the pet collection.
            // Iterate over all pet ids in the filtered list and clear their notification.
            petUnlockables.GetKeys()
                .Where(petId => petCollection.Pets.All(playerEntity => playerEntity.PlayerObjectId != petId))
                .ToList().ForEach(petUnlockables.ClearNotification);
                
            // Remove any unlockable inventory items that don't exist in the item collection...
            inventoryUnlockables.GetKeys().Where(itemId =>
            {
                // An id is pruned when no item in the collection has it, so an empty item
                // collection prunes every inventory id.
                return itemCollection.Items.All(item => item.ItemObject.ItemId != itemId);
            }).ToList().ForEach(inventoryUnlockables.ClearNotification);

            // Emits a single Unit once pruning is done.
            return Observable.ReturnUnit();
        });
    }

    public IObservable<Unit> SaveDatabase()
    {
        return Observable.WhenAll(
            petUnlockables.SaveDatabase(),
            inventoryUnlockables.SaveDatabase(),
            craftingUnlockables.SaveDatabase()
        );
    }

    private void OnEnable()
    {
        // When ActionEvent is null, no actions are tracked until the asset is enabled again.
        Dispatcher.ActionEvent?.AddListener(LogAction);
    }

    /// <summary>
    /// Subscribes to changes of the pets, the pet food and the dailies, and notifies every topic
    /// of its current state...
    /// </summary>
    public void Initialize()
    {
        // Clear the collection of disposables for any scene OnEnable events...
        disposables.Clear();

        // Subscribe to the count of the petEntity and determine if we need to generate notifications count for evolution/feed...
        petCollection.Pets.ObserveCountChanged()
            .Subscribe(playerEntity => { UpdateSubNotification(NotificationBadgeTopic.PET_FEED_EVOLVE); })
            .AddTo(disposables);

        // Subscribe to changes to how much pet food we have and determine if we need to generate notifications count for evolution/feed...
        petCollection.OnPetFoodChanged
            .Subscribe(amount => { UpdateSubNotification(NotificationBadgeTopic.PET_FEED_EVOLVE); })
            .AddTo(disposables);
        
        // Subscribe all dailies to monitor changes...
        foreach (var dailyAchievement in achievementCollection.Dailies)
        {
            // Any status change of a daily refreshes the dailies badge.
            dailyAchievement.StatusProperty.Subscribe(x =>
            {
                UpdateSubNotification(NotificationBadgeTopic.AVAILABLE_DAILIES);
            }).AddTo(disposables);
        }

        // Set number for pet evolve/food.
        UpdateSubNotification(NotificationBadgeTopic.PET_FEED_EVOLVE);
        
        // Set the number for available dailies.
        UpdateSubNotification(NotificationBadgeTopic.AVAILABLE_DAILIES);

        // Update off all other notification categories to determine their current state...
        foreach (NotificationBadgeTopic category in Enum.GetValues(typeof(NotificationBadgeTopic)))
        {
            // Every topic is announced once, including the two just refreshed, so each listener
            // shows its current count.
            OnNotify.Invoke(category);
        }
    }
    
    /// <summary>
    /// Only these two topics are handled; any other topic is ignored. The case just raises
    /// OnNotify, and the count comes from GetTopicCount.
    /// </summary>
    private void UpdateSubNotification(NotificationBadgeTopic topic)
    {
        switch (topic)
        {
            // PET_FEED_EVOLVE will be the sum of all eligible evolve/feeding actions from the player.
            case NotificationBadgeTopic.PET_FEED_EVOLVE:
                OnNotify.Invoke(NotificationBadgeTopic.PET_FEED_EVOLVE);
                break;
            // AVAILABLE_DAILIES will be the sum of all started dailies (completed are kept off of notification).
            case NotificationBadgeTopic.AVAILABLE_DAILIES:
                OnNotify.Invoke(NotificationBadgeTopic.AVAILABLE_DAILIES);
                break;
        }
    }

    private void OnDisable()
    {
        Dispatcher.ActionEvent?.RemoveListener(LogAction);
        disposables.Clear();
    }

    /// <summary>
    /// Maps dispatched actions to badge updates. Collected and crafted items raise a badge only the
    /// first time their id is unlocked.
    /// </summary>
    private void LogAction(Type actionType, IAction action)
    {
        if (action is NotificationItemCollect itemCollected)
        {
            // Add this itemCollected to the unlockables for assessment to determine if we actually want to show it or not...
            if (inventoryUnlockables.UnlockFirstTime(itemCollected.ItemObject.ItemId))
            {
                inventoryUnlockables.AddToCollection(itemCollected.ItemObject.ItemId);
                OnNotify.Invoke(NotificationBadgeTopic.NEW_INVENTORY_ITEM);
            }
        }
        else if (action is NotificationItemCraft itemCrafted)
        {
            // Add this itemCrafted to the unlockables for assessment to determine if we actually want to show it or not...
            if (inventoryUnlockables.UnlockFirstTime(itemCrafted.ItemObject.ItemId))
            {
                inventoryUnlockables.AddToCollection(itemCrafted.ItemObject.ItemId);
                OnNotify.Invoke(NotificationBadgeTopic.NEW_INVENTORY_ITEM);
            }
        }
        else if (action is NotificationPetCatch petCaught)
        {
            // Pets are a special use-case.  We only want to display notifications for pets that differ from the pet held for their mana...
            var mana = petCaught.PetObject.abilityLoadout.Mana;
            // A caught pet raises badges only when its guid is new and differs from the pet held
            // for its mana. GetPetForMana must return a pet for that mana. Because of the &&
            // order, the guid is marked as unlocked even when the pet matches.
            var guid = petCaught.PetObject.Guid;

            // First, validate that the pet hasn't been encountered before.  Then, compare it with the pet for its mana...
            if (petUnlockables.UnlockFirstTime(guid) &&
                petCollection.GetPetForMana(mana)
                    .PlayerObjectId != guid)
            {
                petUnlockables.AddToCollection(petCaught.PetObject.Guid);
                OnNotify.Invoke(NotificationBadgeTopic.NEW_PET);
                // The per-mana topic is raised along with the general pet topic.
                OnNotify.Invoke(manaPetTopics[mana]);
            }
        }
        else if (action is NotificationAwardPet petCollected)
        {
            if (petUnlockables.UnlockFirstTime(petCollected.PetId))
            {
                // Update the collection and notification...
                petUnlockables.AddToCollection(petCollected.PetId);
                OnNotify.Invoke(NotificationBadgeTopic.NEW_PET);

                var collectedPet = PlayerSystem.GetPlayerObject(petCollected.PetId);
                // Unity's bool check is false for a missing or destroyed object. Then only the
                // general pet badge is raised.
                if (collectedPet)
                {
                    OnNotify.Invoke(manaPetTopics[collectedPet.abilityLoadout.Mana]);
                }
            }
        }
        else if (action is NotificationAchievementCompleted)
        {
            // Achievement and free-item counts have no unread state here; they are read from live
            // data.
            OnNotify.Invoke(NotificationBadgeTopic.NEW_ACHIEVEMENT_CLAIM);
        }
        else if (action is NotificationItemBought)
        {
            OnNotify.Invoke(NotificationBadgeTopic.FREE_ITEMS);
        }
        else if (action is NotificationResetDailies)
        {
            achievementCollection.RequestDailies()
                .Subscribe(_ => UpdateSubNotification(NotificationBadgeTopic.AVAILABLE_DAILIES));
        }
        else if (action is NotificationClearUnlockables unlockablesCleared)
        {
            // Topics not listed here are ignored. Achievement clears only refresh the badge.
            switch (unlockablesCleared.Topic)
            {
                case NotificationBadgeTopic.NEW_CRAFTING_RECIPE:
                    craftingUnlockables.ClearNotification(unlockablesCleared.NotificationId);
                    OnNotify.Invoke(NotificationBadgeTopic.NEW_CRAFTING_RECIPE);
                    break;
                case NotificationBadgeTopic.NEW_INVENTORY_ITEM:
                    inventoryUnlockables.ClearNotification(unlockablesCleared.NotificationId);
                    OnNotify.Invoke(NotificationBadgeTopic.NEW_INVENTORY_ITEM);
                    break;
                case NotificationBadgeTopic.NEW_PET:
                    petUnlockables.ClearNotification(unlockablesCleared.NotificationId);
                    OnNotify.Invoke(NotificationBadgeTopic.NEW_PET);
                    break;
                case NotificationBadgeTopic.NEW_ACHIEVEMENT_CLAIM:
                    OnNotify.Invoke(NotificationBadgeTopic.NEW_ACHIEVEMENT_CLAIM);
                    break;
            }
        }
    }

    /// <summary>
    /// Badge number per topic; unknown topics give 0.
    /// </summary>
    public int GetTopicCount(NotificationBadgeTopic topic)
    {
        switch (topic)
        {
            case NotificationBadgeTopic.NEW_ACHIEVEMENT_CLAIM:
                // Counts achievements whose status is COMPLETED.
                return achievementCollection.Achievements.Count(achievement =>
                    achievement.StatusProperty.Value == AchievementStatusEnum.COMPLETED);
            case NotificationBadgeTopic.NEW_CRAFTING_RECIPE:
                return craftingUnlockables.UnreadUnlockableCount;
            case NotificationBadgeTopic.NEW_INVENTORY_ITEM:
                return inventoryUnlockables.UnreadUnlockableCount;
            case NotificationBadgeTopic.NEW_PET:
                return petUnlockables.UnreadUnlockableCount;
            case NotificationBadgeTopic.NEW_PET_MANA_BLUE:
            case NotificationBadgeTopic.NEW_PET_MANA_GREEN:
            case NotificationBadgeTopic.NEW_PET_MANA_RED:
                // The unread pets whose mana has this topic.
                return petUnlockables.GetKeys().Count(petId => petUnlockables.ShowNotification(petId)
                    && manaPetTopics[PlayerSystem.GetPlayerObject(petId).abilityLoadout.Mana] == topic);
            case NotificationBadgeTopic.AVAILABLE_DAILIES:
                var dailyCount = 0;
                foreach (var daily in achievementCollection.Dailies)
                {
                    // Only STARTED dailies count, so completed ones drop off the badge.
                    if (daily.StatusProperty.Value == AchievementStatusEnum.STARTED)
                    {
                        dailyCount++;
                    }
                }
                return dailyCount;
            case NotificationBadgeTopic.PET_FEED_EVOLVE:
                var count = 0;
                foreach (var playerEntity in petCollection.Pets)
                {
                    // One per pet for which CanEvolve is true.
                    if (petCollection.CanEvolve(playerEntity))
                    {
                        count++;
                    }
                }
                return count;
            case NotificationBadgeTopic.FREE_ITEMS:
                return shopItemCollection.GetAvailableFreeItemsCount();
            default:
                return 0;
        }
    }
}
