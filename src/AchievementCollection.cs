/*
 * Turns dispatched game actions into typed UnityEvents that achievement condition objects
 * subscribe to, and keeps the player's achievement state in step with the game server.
 * LoadDatabase fetches all achievements and the dailies together. The id-keyed lookup keeps one
 * Achievement instance per id across reloads, so existing subscribers keep valid references while
 * the values are overwritten in place. Achievements, Dailies and NonDailies are rebuilt from each
 * achievement response, while progress updates and reward claims write the server's reply back
 * into the matching instance.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using NetworkMessages;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Each wrapper fixes one argument signature as a non-generic serializable type, used by the public
/// events below.
/// </summary>
[Serializable]
public class AchievementEventPlayerObjectItemObject : UnityEvent<PlayerObject, ItemScriptableObject>
{
}

[Serializable]
public class AchievementEventPlayerObjectInt : UnityEvent<PlayerObject, int>
{
}

[Serializable]
public class AchievementEventItemObjectInt : UnityEvent<ItemScriptableObject, int>
{
}

[Serializable]
public class AchievementEventPlayerObject : UnityEvent<PlayerObject>
{
}

[Serializable]
public class AchievementEventItemObject : UnityEvent<ItemScriptableObject>
{
}

[Serializable]
public class AchievementEventPlayerData : UnityEvent<PlayerData>
{
}

[CreateAssetMenu(menuName = "Achievement/AchievementCollection")]
public class AchievementCollection : SerializedScriptableObject
{
    /// <summary>
    /// Full list, rebuilt from the lookup after each Refresh; dailies and nonDailies split only the
    /// entries named in the latest response, using the daily tag.
    /// </summary>
    [ShowInInspector] private ReactiveCollection<Achievement> achievements = new ReactiveCollection<Achievement>();

    [ShowInInspector] private ReactiveCollection<Achievement> dailies = new ReactiveCollection<Achievement>();
    [ShowInInspector] private ReactiveCollection<Achievement> nonDailies = new ReactiveCollection<Achievement>();
    /// <summary>
    /// Keyed by AchievementId. Refresh is the only place instances are created or dropped, and
    /// every server reply is matched back through this dictionary.
    /// </summary>
    private readonly Dictionary<string, Achievement> achievementLookup = new Dictionary<string, Achievement>();
    
    public ReactiveCollection<Achievement> Achievements => achievements;
    public ReactiveCollection<Achievement> Dailies => dailies;
    public ReactiveCollection<Achievement> NonDailies => nonDailies;
    
    [NotNull] [SerializeField] private ItemCollection itemCollection;
    [NotNull] [SerializeField] private PetCollection petCollection;
    [NotNull] [SerializeField] private PlayerDatabase playerDatabase;
    
    /// <summary>
    /// Raised only from LogAction; condition objects, such as the battle and achievement-complete
    /// ones, subscribe via AsObservable on the collection reached through Boot.Instance.GameStore.
    /// </summary>
    public AchievementEventPlayerObjectItemObject OnPetCatch { get; } = new AchievementEventPlayerObjectItemObject();
    public AchievementEventPlayerObject OnPetFeed { get; } = new AchievementEventPlayerObject();
    public AchievementEventPlayerObjectInt OnPetRelease { get; } = new AchievementEventPlayerObjectInt();
    public UnityEventString OnPetEvolve { get; } = new UnityEventString();
    public AchievementEventItemObjectInt OnItemReward { get; } = new AchievementEventItemObjectInt();
    public AchievementEventItemObject OnItemUseInBattle { get; } = new AchievementEventItemObject();
    public AchievementEventItemObjectInt OnItemCollect { get; } = new AchievementEventItemObjectInt();
    public AchievementEventItemObject OnItemCraft { get; } = new AchievementEventItemObject();
    public UnityEventString OnKill { get; } = new UnityEventString();
    public UnityEvent OnBattleLose { get; } = new UnityEvent();
    public UnityEvent OnBattleWin { get; } = new UnityEvent();
    public AchievementEventPlayerObjectInt OnDamageDeal { get; } = new AchievementEventPlayerObjectInt();
    public UnityEvent OnBlockStart { get; } = new UnityEvent();
    public UnityEvent OnBlockEnd { get; } = new UnityEvent();
    public UnityEventString OnAchievementComplete { get; } = new UnityEventString();
    

    private void OnEnable()
    {
        // If the dispatcher event does not exist when the asset is enabled, the null-conditional
        // skips registration and no actions are forwarded; OnDisable removes the same delegate.
        Dispatcher.ActionEvent?.AddListener(LogAction);
    }

    private void OnDisable()
    {
        Dispatcher.ActionEvent?.RemoveListener(LogAction);
    }

    private void LogAction(Type actionType, IAction action)
    {
        // Matches on the runtime action type. The first matching case wins, and action types not
        // listed are ignored.
        switch (action)
        {
            case BlockActionStart _:
                OnBlockStart.Invoke();
                break;
            
            case BlockActionEnd _:
                OnBlockEnd.Invoke();
                break;
            
            case BlockEndGame endGameAction:
                // A win also reports a kill of the current enemy's entity id, raised before
                // OnBattleWin.
                if (endGameAction.IsWin)
                {
                    OnKill.Invoke(Boot.Instance.GameStore.Enemy.PlayerEntityId);
                    OnBattleWin.Invoke();
                }
                else OnBattleLose.Invoke();
                break;
            
            case PlayerActionTakeDamage actionDamage:
                var id = actionDamage.Id;
                // The damaged entity is looked up by the action's id, and its PlayerObject is
                // passed along with the damage amount.
                OnDamageDeal.Invoke(PlayerEntityState.PlayerEntities[id].PlayerObject, actionDamage.Damage);
                break;
            
            case ItemUseAction itemUseAction:
                OnItemUseInBattle.Invoke(Boot.Instance.ItemSystem.GetItem(itemUseAction.ItemId));
                break;

            case NotificationAction _:
                // Notification subtypes are matched in a nested switch so they share one outer
                // case; a notification type not listed here does nothing.
                switch (action)
                {
                    case NotificationPetCatch petCatchAction:
                        OnPetCatch.Invoke(petCatchAction.PetObject, petCatchAction.ItemObject);
                        break;
                    
                    case NotificationPetLevelUp petLevelUpAction:
                        OnPetFeed.Invoke(petLevelUpAction.PetObject);
                        break;
                    
                    case NotificationPetRelease petReleaseAction:
                        OnPetRelease.Invoke(petReleaseAction.PetObject, petReleaseAction.CurrencyAmount);
                        break;
                    
                    case NotificationPetEvolve petEvolveAction:
                        OnPetEvolve.Invoke(petEvolveAction.PetId);
                        break;

                    case NotificationItemCollect itemCollectAction:
                        OnItemCollect.Invoke(itemCollectAction.ItemObject, itemCollectAction.Amount);
                        break;
                    
                    case NotificationItemCraft itemCraftAction:
                        OnItemCraft.Invoke(itemCraftAction.ItemObject);
                        break;

                    case NotificationItemReceive rewardAction:
                        OnItemReward.Invoke(rewardAction.ItemObject, rewardAction.Qty);
                        break;

                    case NotificationAchievementCompleted achievementCompleted:
                        // Completion notices dispatched by Achievement.CheckCompletion arrive here
                        // and fan out to conditions that count completed achievements.
                        OnAchievementComplete.Invoke(achievementCompleted.AchievementId);
                        break;
                }
                break;
        }
    }
    
    public IObservable<Unit> LoadDatabase()
    {
        // WhenAll starts both requests and completes when both have finished. RequestDailies only
        // touches ids already in the lookup, so a daily first created by this Refresh is updated
        // only if Refresh's reply is processed first.
        return Observable.WhenAll(Refresh(), RequestDailies());
    }

    private IObservable<Unit> Refresh()
    {
        // Ids whose asset is unknown locally are removed from the lookup. Ids absent from the
        // response stay in the lookup and in Achievements but land in neither Dailies nor
        // NonDailies.
        return Networking.GameServer.GetPlayerService().RequestAchievements()
            .ContinueWith(message =>
            {
                AchievementProgressInfoResponse response = (AchievementProgressInfoResponse) message.Payload;
                dailies.Clear();
                nonDailies.Clear();

                foreach (AchievementData data in response.ProgressionInfo)
                {
                    AchievementScriptableObject achievementObject = Boot.Instance.AchievementSystem.GetAchievement(data.AchievementId);
                    if (achievementObject != null)
                    {
                        if (achievementLookup.TryGetValue(data.AchievementId, out Achievement achievement))
                        {
                            // achievement in list => only update values
                            achievement.StartTimeProperty.Value = data.StartTime;
                            achievement.LastUpdateTimeProperty.Value = data.LastUpdateTime;
                            achievement.ExpiryTimeProperty.Value = data.ExpiryTime;
                            achievement.LevelProperty.Value = data.Level;
                            achievement.LastClaimedLevelProperty.Value = data.LastClaimedLevel;
                            achievement.ProgressProperty.Value = data.Progress;
                            achievement.StatusProperty.Value = data.Status;
                        }
                        else
                        {
                            // create new achievement from data
                            achievement = new Achievement(achievementObject, data.StartTime, data.LastUpdateTime, data.ExpiryTime,
                                data.Level, data.LastClaimedLevel, data.Progress, data.Status, this);
                            achievementLookup.Add(data.AchievementId, achievement);
                        }

                        // Same daily-tag test as in Achievement, so these entries are never
                        // auto-started on construction.
                        if (achievement.AchievementObject.ContainsTag(Boot.Instance.AchievementSystem.dailyTag))
                        {
                            dailies.Add(achievement);
                        }
                        else
                        {
                            nonDailies.Add(achievement);
                        }
                    }
                    else
                    {
                        // if achievement does not exist. remove from lookup
                        achievementLookup.Remove(data.AchievementId);
                    }
                }

                // update achievementList.
                achievements.Clear();
                // Order follows the dictionary's enumeration, not the order of the response.
                achievements.AddRange(achievementLookup.Values);
                
                return Observable.ReturnUnit();
            });
    }

    public void UpdateAchievementProgress(Achievement achievement, System.Action callback = null)
    {
        // Sends the id with the local progress and status. The reply's values overwrite the
        // instance, but LastClaimedLevel is left unchanged. The callback runs only when the
        // reply's id is found in the lookup; otherwise the caller is never called back.
        Networking
            .GameServer
            .GetPlayerService()
            .RequestAchievementProgressUpdate(achievement.AchievementObject.AchievementId, achievement.Progress, achievement.StatusProperty.Value)
            .Subscribe(message =>
            {
                AchievementProgressUpdateResponse response = (AchievementProgressUpdateResponse) message.Payload;
                if (achievementLookup.TryGetValue(response.AchievementData.AchievementId,out Achievement updatedAchievement))
                {
                    updatedAchievement.StartTimeProperty.Value = response.AchievementData.StartTime;
                    updatedAchievement.LastUpdateTimeProperty.Value = response.AchievementData.LastUpdateTime;
                    updatedAchievement.ExpiryTimeProperty.Value = response.AchievementData.ExpiryTime;
                    updatedAchievement.LevelProperty.Value = response.AchievementData.Level;
                    updatedAchievement.ProgressProperty.Value = response.AchievementData.Progress;
                    updatedAchievement.StatusProperty.Value = response.AchievementData.Status;
                    //update conditions as these results can be calculated offline. As achievement in system and server are now in sync.
                    updatedAchievement.RefreshConditions();
                    callback?.Invoke();
                }
            });
    }

    public IObservable<Unit> RequestDailies()
    {
        // Copies the returned values into existing instances and rebinds their conditions; ids not
        // yet in the lookup are skipped and LastClaimedLevel is not touched.
        return Networking.GameServer.GetPlayerService().RequestDailies()
            .ContinueWith(message =>
            {
                DailiesResponse response = (DailiesResponse) message.Payload;
                foreach (AchievementData data in response.AchievementData)
                {
                    if (achievementLookup.TryGetValue(data.AchievementId, out Achievement daily))
                    {
                        // dailies only updated by the server
                        daily.StartTimeProperty.Value = data.StartTime;
                        daily.LastUpdateTimeProperty.Value = data.LastUpdateTime;
                        daily.ExpiryTimeProperty.Value = data.ExpiryTime;
                        daily.LevelProperty.Value = data.Level;
                        daily.ProgressProperty.Value = data.Progress;
                        daily.StatusProperty.Value = data.Status;
                        daily.RefreshConditions();
                    }
                }

                return Observable.ReturnUnit();
            });
    }
    
    /// <summary>
    /// Exposes the method as a button in the Odin inspector for manual calls.
    /// </summary>
    [Button]
    public void ClaimReward(string achievementId, System.Action callback = null)
    {
        Networking
            .GameServer
            .GetPlayerService()
            .RequestAchievementClaimReward(achievementId)
            .Subscribe(message =>
            {
                AchievementClaimResponse response = (AchievementClaimResponse) message.Payload;
                if (achievementLookup.TryGetValue(response.AchievementData.AchievementId, out Achievement claimedAchievement))
                {
                    // if reward is pet, announce the awarded pet
                    if (claimedAchievement.Reward != null &&
                        claimedAchievement.Reward.ItemObject.ContainsTag(Boot.Instance.ItemSystem.PetTag) &&
                        claimedAchievement.Reward.ItemObject.PlayerObject != null)
                    {
                        // resolve new pet since we are unable to subscribe to the new pet
                        Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState, new NotificationAwardPet()
                        {
                            PetId = claimedAchievement.Reward.ItemObject.PlayerObject.Guid
                        });
                    }
                    claimedAchievement.StartTimeProperty.Value = response.AchievementData.StartTime;
                    claimedAchievement.LastUpdateTimeProperty.Value = response.AchievementData.LastUpdateTime;
                    claimedAchievement.ExpiryTimeProperty.Value = response.AchievementData.ExpiryTime;
                    claimedAchievement.LevelProperty.Value = response.AchievementData.Level;
                    claimedAchievement.LastClaimedLevelProperty.Value = response.AchievementData.LastClaimedLevel; // should be the same as current level
                    claimedAchievement.ProgressProperty.Value = response.AchievementData.Progress;
                    claimedAchievement.StatusProperty.Value = response.AchievementData.Status;
                }

                // The callback is handed to the item refresh rather than invoked here, and it is
                // passed on whether or not the claimed id was found in the lookup.
                itemCollection.Refresh(callback);
                petCollection.Refresh(); // cannot subscribe to this, so method is dependent on server callback after ClaimReward. if ClaimReward is changed to callback, this can be changed as well. 
            });
    }
}
