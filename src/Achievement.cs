/*
 * Wraps one achievement asset together with the player's server-held state for its current level,
 * kept in reactive properties so listeners see each change. Construction copies the given values
 * and binds the level's unlock and complete conditions to this instance. It may then move a LOCKED
 * or STARTED status forward, and it reports progress to the collection. Condition objects raise
 * Progress and call one of the two check methods. CheckCompletion turns STARTED into COMPLETED and
 * dispatches a NotificationAchievementCompleted, the action type the collection maps to
 * OnAchievementComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;
using Sirenix.OdinInspector;

public class Achievement : IAchievement
{
    /// <summary>
    /// Supplies the name, tags, and the per-level description, target, priority, rewards and
    /// conditions; every derived property below reads it at the current Level.
    /// </summary>
    [ShowInInspector] private AchievementScriptableObject achievementObject;

    [ShowInInspector] public LongReactiveProperty StartTimeProperty = new LongReactiveProperty(0);

    public long StartTime
    {
        get => StartTimeProperty.Value;
    }

    [ShowInInspector] public LongReactiveProperty LastUpdateTimeProperty =  new LongReactiveProperty(0);

    public long LastUpdateTime
    {
        get => LastUpdateTimeProperty.Value;
    }

    [ShowInInspector] public LongReactiveProperty ExpiryTimeProperty = new LongReactiveProperty(0);

    public long ExpiryTime
    {
        get => ExpiryTimeProperty.Value;
    }

    [ShowInInspector] public IntReactiveProperty LevelProperty = new IntReactiveProperty(0);

    public int Level
    {
        get => LevelProperty.Value;
    }

    [ShowInInspector] public IntReactiveProperty LastClaimedLevelProperty = new IntReactiveProperty(0);

    public int LastClaimedLevel
    {
        get => LastClaimedLevelProperty.Value;
    }

    [ShowInInspector] public IntReactiveProperty ProgressProperty = new IntReactiveProperty(0);

    public int Progress
    {
        get => ProgressProperty.Value;
    }

    [ShowInInspector] public ReactiveProperty<AchievementStatusEnum> StatusProperty =
        new ReactiveProperty<AchievementStatusEnum>();

    private readonly AchievementCollection achievementCollection;
    public AchievementScriptableObject AchievementObject => achievementObject;

    public string Header => achievementObject.AchievementName;
    
    public string Description => achievementObject.GetDescription(LevelProperty.Value);
    
    public int Target => achievementObject.GetTarget(LevelProperty.Value);

    public int Priority => achievementObject.Priority(LevelProperty.Value);

    /// <summary>
    /// Quantity of the first reward at this level whose item carries the system trophy tag. It is 0
    /// when the reward list is null or empty, or when no entry has the tag.
    /// </summary>
    public int Trophy
    {
        get
        {
            IList<RewardData> rewardList = achievementObject.Rewards(LevelProperty.Value);
            if (rewardList == null || rewardList.Count == 0) return 0;
            RewardData data = rewardList.FirstOrDefault(x => x.ItemObject.ContainsTag(Boot.Instance.AchievementSystem.trophyTag));
            return data != null ? data.Qty : 0;
        }
    }

    /// <summary>
    /// First reward at this level without the trophy tag, or null. A level whose rewards are all
    /// trophies gives null here but a nonzero Trophy.
    /// </summary>
    public RewardData Reward
    {
        get
        {
            IList<RewardData> rewardList = achievementObject.Rewards(LevelProperty.Value);
            if (rewardList == null || rewardList.Count == 0) return null;
            return rewardList.FirstOrDefault(x => !x.ItemObject.ContainsTag(Boot.Instance.AchievementSystem.trophyTag));
        }
    }

    public Achievement(AchievementScriptableObject achievementObject, 
        long startTime, 
        long lastUpdateTime,
        long expiryTime, 
        int level, 
        int lastClaimedLevel,
        int progress, 
        AchievementStatusEnum status,
        AchievementCollection achievementCollection)
    {
        this.achievementObject = achievementObject;
        this.achievementCollection = achievementCollection;
                
        StartTimeProperty.Value = startTime;
        LastUpdateTimeProperty.Value = lastUpdateTime;
        ExpiryTimeProperty.Value = expiryTime;
        LevelProperty.Value = level;
        LastClaimedLevelProperty.Value = lastClaimedLevel;
        ProgressProperty.Value = progress;
        StatusProperty.Value = status;
        Initialize();
    }

    private void Initialize()
    {
        // Conditions are bound before anything else because the IsSuccessful methods of the
        // condition classes shown here read the achievement handed to them in Initialize, and
        // IsUnlocked below calls one.
        RefreshConditions();
        // A UniRx ReactiveProperty emits its current value on Subscribe, so OnExpire runs once now
        // and RefreshConditions runs a second time; after that they run on each distinct new
        // value.
        StatusProperty.Subscribe(value => { OnExpire(value); });
        LevelProperty.Subscribe(value => { 
            RefreshConditions();
        });

        // Daily-tagged achievements are never moved here. Example: an unlocked non-daily that
        // arrives as LOCKED becomes STARTED, and one that arrives as STARTED with ExpiryTime equal
        // to StartTime becomes EXPIRED.
        if (IsUnlocked() && AutoUnlock())
        {
            if (StatusProperty.Value == AchievementStatusEnum.LOCKED)
            {
                StatusProperty.Value = AchievementStatusEnum.STARTED;
            }
            else if (StatusProperty.Value == AchievementStatusEnum.STARTED && IsExpired())
            {
                StatusProperty.Value = AchievementStatusEnum.EXPIRED;
            }
        }
        // Each construction sends the possibly advanced status and the progress to the server.
        achievementCollection.UpdateAchievementProgress(this);
    }
    
    /// <summary>
    /// Runs again whenever Level changes and after server syncs, so the condition objects for the
    /// new level hook their event streams to this instance.
    /// </summary>
    public void RefreshConditions()
    {
        AchievementObject.UnlockCondition(LevelProperty.Value)?.Initialize(this);
        AchievementObject.CompleteCondition(LevelProperty.Value)?.Initialize(this);
    }
    
    private bool AutoUnlock()
    {
        return !achievementObject.ContainsTag(Boot.Instance.AchievementSystem.dailyTag);
    }
    
    private bool IsUnlocked()
    {
        BaseAchievementConditionScriptable unlock = achievementObject.UnlockCondition(LevelProperty.Value);
        if (unlock == null)
        {
            // open immediately
            return true;
        }
        
        // check if condition is unlocked
        return unlock.IsSuccessful();
    }

    private bool IsExpired()
    {
        if (!achievementObject.HasExpiry) return false;
        // Measures the span from StartTime to ExpiryTime as ticks, not against the current clock.
        // A span of zero or less counts as expired, and assets without HasExpiry never expire.
        TimeSpan remainingTime = new TimeSpan(ExpiryTime - StartTime);
        return remainingTime.Ticks <= 0;
    }
    
    // checks if achievement is complete. Returns status, but does not update server
    private bool CheckCompletion()
    {
        BaseAchievementConditionScriptable complete = achievementObject.CompleteCondition(LevelProperty.Value);
        if (IsUnlocked())
        {
            // if complete is null == no condition to complete => complete immediately after unlock
            // else check if condition is complete
            if (complete == null || complete.IsSuccessful())
            {
                // Any status other than STARTED returns false even when the conditions pass, so
                // the notification is dispatched once per transition.
                if (StatusProperty.Value == AchievementStatusEnum.STARTED && LastClaimedLevel <= Level)
                {
                    // only update if started. otherwise we are waiting for status to set to claimable or completed 
                    StatusProperty.Value = AchievementStatusEnum.COMPLETED;
                    
                    
                    Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState, new NotificationAchievementCompleted()
                    {
                        AchievementId = achievementObject.AchievementId,
                        Level = LevelProperty.Value
                    });
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Contacts the server only when a completion was just recorded; otherwise the callback runs at
    /// once, with no network call.
    /// </summary>
    public void CheckCompletionOnlyUpdateOnSuccess(System.Action callback = null)
    {
        if (CheckCompletion())
        {
            achievementCollection.UpdateAchievementProgress(this, callback);
            return;
        }
        callback?.Invoke();
    }

    /// <summary>
    /// Sends progress and status every time, so increments made by conditions reach the server even
    /// while the achievement is incomplete.
    /// </summary>
    public void CheckCompletionAndUpdate(System.Action callback = null)
    {
        CheckCompletion();
        achievementCollection.UpdateAchievementProgress(this, callback);
    }

    /// <summary>
    /// Logs when the achievement has expired
    /// </summary>
    private void OnExpire(AchievementStatusEnum status)
    {
        if (status == AchievementStatusEnum.EXPIRED)
        {
            Debug.Log("Achievement expired");
        }
    }
}
