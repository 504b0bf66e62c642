/*
 * Counts item uses in battle, one per OnItemUseInBattle event whose item matches the optional item
 * list by ItemId; an empty or null list accepts any item. Progress only moves outside the NONE,
 * LOCKED and EXPIRED statuses, and IsSuccessful needs STARTED status with progress at or above
 * targetAmount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionItemUseInBattle : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;

    [SerializeField] private List<ItemScriptableObject> items;

    private Achievement achievement;
    
    private object[] paramList;

    private IDisposable subscription;

    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;
        // Replacing the previous subscription keeps one handler per condition even when Initialize
        // runs again.
        subscription?.Dispose();
        subscription = Singleton<Boot>.Instance.GameStore.AchievementCollection.OnItemUseInBattle.AsObservable()
            .Subscribe(OnItemUse);

        paramList = new object[]{targetAmount};
    }

    private void OnItemUse(ItemScriptableObject itemObject) {
        if (achievement.StatusProperty.Value == AchievementStatusEnum.NONE
            || achievement.StatusProperty.Value == AchievementStatusEnum.LOCKED
            || achievement.StatusProperty.Value == AchievementStatusEnum.EXPIRED
        ) {
            return;
        }

        var isItemMatched = true;
        if (items != null && items.Count > 0) {
            isItemMatched = items.FirstOrDefault(item => item.ItemId == itemObject.ItemId) != null;
        }

        if (isItemMatched) {
            // Each event adds exactly one, so a target of 3 needs three separate uses.
            achievement.ProgressProperty.Value += 1;
            achievement.CheckCompletionAndUpdate();
        }
    }

    public override bool IsSuccessful()
    {
        return achievement.StatusProperty.Value == AchievementStatusEnum.STARTED
               && achievement.Progress >= targetAmount;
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
