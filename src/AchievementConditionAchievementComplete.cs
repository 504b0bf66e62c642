/*
 * Counts completions of other achievements toward the bound achievement's progress. Each
 * completion notice from the collection that passes the optional id and tag filters adds one, then
 * triggers a completion check and a server update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionAchievementComplete : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;
    [SerializeField] private List<AchievementScriptableObject> achievementObjects;
    [SerializeField] private List<ObjectTag> tags;
    
    private Achievement achievement;
    private object[] paramList;
    
    private IDisposable subscription;
    /// <summary>
    /// Ids already counted since the last Initialize; a repeated notice for the same id is ignored,
    /// and rebinding starts a fresh set.
    /// </summary>
    private HashSet<string> cachedObjects;

    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;
        subscription?.Dispose();
        // cache achievement ids
        cachedObjects = new HashSet<string>();
        subscription = Boot.Instance.GameStore.AchievementCollection.OnAchievementComplete.AsObservable().Subscribe(OnComplete);
        paramList = new object[] {targetAmount};
    }

    private void OnComplete(string achievementId)
    {
        if (cachedObjects.Contains(achievementId)) return;
        cachedObjects.Add(achievementId);
        
        // check which achievement was completed
        bool properAchievementCompleted = true;
        bool propertagsCompleted = true;
        // An empty or missing filter list accepts any achievement; with both lists set, the id
        // must be listed and must also carry the tags.
        if (achievementObjects != null && achievementObjects.Count > 0)
        {
            properAchievementCompleted = achievementObjects.FirstOrDefault(obj => obj.AchievementId == achievementId) != null;
        }
        
        // check if achievement has tags
        if (tags != null && tags.Count > 0)
        {
            propertagsCompleted = Boot.Instance.AchievementSystem.GetAchievement(achievementId).ContainsTag(tags);
        }

        if (properAchievementCompleted && propertagsCompleted)
        {
            achievement.ProgressProperty.Value += 1;
            achievement.CheckCompletionAndUpdate();            
        }
    }

    public override bool IsSuccessful()
    {
        // Example: with targetAmount 3 and Progress 2, one more counted completion makes Progress
        // 3, and !(3 < 3) succeeds while the status is STARTED.
        return achievement.StatusProperty.Value == AchievementStatusEnum.STARTED 
               && !(achievement.Progress < targetAmount);
    }
    
    public override int Target()
    {
        return targetAmount;
    }

    public override object[] DescriptionParams()
    {
        return paramList;
    }
}
