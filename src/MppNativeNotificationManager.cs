using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UniRx;
using UnityEngine;

/// <summary>
/// Odin serialization is wired in by hand because Unity's serializer cannot store the localization
/// dictionary. serializationData and the two callbacks below carry that data.
/// </summary>
[ShowOdinSerializedPropertiesInInspector]
public class MppNativeNotificationManager : NativeNotificationManager<MppNativeNotificationManager>,
    ISerializationCallbackReceiver, ISupportsPrefabSerialization
{
    /// <summary>
    /// Fixed ids let each reminder be cancelled and replaced, so at most one of each kind is
    /// pending.
    /// </summary>
    private const int NOTIFICATION_NEW_USER_ID = 1;
    private const int NOTIFICATION_FREE_KEYS_ID = 2;

    [SerializeField, NotNull]
    private ShopItemCollection shopItemCollection;
    [SerializeField, NotNull]
    private PlayerDatabase playerDatabase;
    [SerializeField, NotNull]
    private ItemScriptableObject freeKeysItem;
    [SerializeField, NotNull]
    private string spawnPointGuidForNewPlayerProgressThreshold;

    [SerializeField]
    private Dictionary<MppNativeNotificationGroup, NativeNotificationLocalizationKeys> localizationKeysDict;

    [SerializeField, HideInInspector]
    private SerializationData serializationData;

    private static readonly TimeSpan NEW_PLAYER_REMINDER_TIME_SPAN = TimeSpan.FromDays(1);

    /// <summary>
    /// Only the singleton instance goes on. Setup waits for save loading, since the decision reads
    /// redeemed free items. Take(1) ends the subscription after the first true value. AddTo(this)
    /// ends it if the component is destroyed first.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Only the singleton instance is active
        if (Instance != this)
            return;

        // Subscribe to loaded events...
        if (Boot.Instance.SaveSystem.IsLoadingCompleted.Value)
        {
            CheckIfNotificationsShouldBeEnabled();
        }
        else
        {
            // Take the first instance of that isComplete will be true and call only once.
            // This will then leave the subscription.
            // Make sure that subscription is bound to the lifetime of this component...
            Boot.Instance.SaveSystem.IsLoadingCompleted
                .Where(isComplete => isComplete)
                .Take(1).Subscribe(isComplete =>
                {
                    if (isComplete)
                    {
                        CheckIfNotificationsShouldBeEnabled();
                    }
                }).AddTo(this);
        }
    }

    /// <summary>
    /// Notifications are enabled only once the free keys item has been redeemed at least once. The
    /// return value says whether Initialize was called.
    /// </summary>
    public override bool CheckIfNotificationsShouldBeEnabled()
    {
        if (shopItemCollection.RedeemedFreeItems.ContainsKey(freeKeysItem.ItemId))
        {
            Initialize();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both reminders are cancelled before rescheduling, so repeated calls replace rather than add.
    /// FirstLogin is read as a Windows file time in UTC. The new-player reminder goes one day from
    /// now, but only within three days of first login and before the threshold spawn point is
    /// defeated. For example, a first login two days ago gives a reminder tomorrow.
    /// </summary>
    protected override void CheckForNotifications()
    {
        // Clear the current new player notification...
        Manager.CancelNotification(NOTIFICATION_NEW_USER_ID);

        // Current time in UTC.
        DateTime now = DateTime.UtcNow;

        // Schedule the first notification if the player is in the first three
        // days since first login and hasn't yet defeated their first boss.
        if (now - DateTime.FromFileTimeUtc(playerDatabase.FirstLogin) < TimeSpan.FromDays(3)
            && !Singleton<SpawnManager>.Instance.IsSpawnPointDefeated(spawnPointGuidForNewPlayerProgressThreshold))
        {
            // Schedule the new user onboarding notification
            DateTime newPlayerNotification = now.Add(NEW_PLAYER_REMINDER_TIME_SPAN).ToLocalTime();
            Log(string.Format("Scheduling new player notification at {0}", newPlayerNotification));
            // With no localization keys for the group, nothing is scheduled, though the log line
            // above is still written.
            if (localizationKeysDict.TryGetValue(MppNativeNotificationGroup.NewPlayer,
                out var newPlayerLocalizationKeys))
            {
                Manager.ScheduleNotification(newPlayerNotification,
                    LocalizationManager.Instance.GetLocalizedText(newPlayerLocalizationKeys.TitleId),
                    LocalizationManager.Instance.GetLocalizedText(newPlayerLocalizationKeys.BodyId), NOTIFICATION_NEW_USER_ID);
            }
        }

        // Schedule the free keys notification if the user has redeemed one
        Manager.CancelNotification(NOTIFICATION_FREE_KEYS_ID);
        if (shopItemCollection.RedeemedFreeItems.TryGetValue(freeKeysItem.ItemId, out DateTime lastRedeemed))
        {
            // Get the shop item data component to read cooldown time...
            var shopItemDataComponent = freeKeysItem.GetComponent<ShopDataComponent>();
            // Without a ShopDataComponent there is no cooldown, so no free keys reminder is
            // scheduled.
            if (shopItemDataComponent != null)
            {
                // Available time is last redemption plus the cooldown. For example, redeemed at
                // 10:00 with a 120-minute cooldown gives 12:00. A time already past is not
                // scheduled, because the keys are already claimable. Both sides are compared in
                // local time.
                DateTime itemAvailableTime = lastRedeemed.AddMinutes(shopItemDataComponent.CoolDownMinutes).ToLocalTime();
                if (itemAvailableTime > DateTime.Now)
                {
                    Log(string.Format("Scheduling free keys notification at {0}", itemAvailableTime));
                    if (localizationKeysDict.TryGetValue(MppNativeNotificationGroup.FreeItem,
                        out var freeItemLocalizationKeys))
                    {
                        Manager.ScheduleNotification(itemAvailableTime,
                            LocalizationManager.Instance.GetLocalizedText(freeItemLocalizationKeys.TitleId),
                            LocalizationManager.Instance.GetLocalizedText(freeItemLocalizationKeys.BodyId), NOTIFICATION_FREE_KEYS_ID);
                    }
                }
            }
        }
    }

    SerializationData ISupportsPrefabSerialization.SerializationData
    {
        get { return serializationData; }
        set { serializationData = value; }
    }

    /// <summary>
    /// Odin rebuilds its fields from serializationData after Unity loads the object.
    /// </summary>
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        UnitySerializationUtility.DeserializeUnityObject(this, ref serializationData);
    }

    /// <summary>
    /// Odin writes its fields into serializationData before Unity saves the object.
    /// </summary>
    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        UnitySerializationUtility.SerializeUnityObject(this, ref serializationData);
    }
}
