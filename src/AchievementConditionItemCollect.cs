/*
 * Adds collected item amounts to progress. Each OnItemCollect event passes an item and a quantity,
 * and the quantity counts when the item passes both the optional item list and the optional tag
 * list. IsSuccessful then compares progress with targetAmount while the achievement is STARTED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionItemCollect : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;

    [SerializeField] private List<ItemScriptableObject> items;

    [SerializeField] private List<ObjectTag> itemTags;

    private Achievement achievement;
    
    private object[] paramList;

    private IDisposable subscription;

    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;
        // Disposing first keeps a repeated Initialize down to a single live subscription.
        subscription?.Dispose();
        subscription = Singleton<Boot>.Instance.GameStore.AchievementCollection.OnItemCollect.AsObservable()
            .Subscribe(evt => OnItemCollect(evt.Item1, evt.Item2));

        paramList = new object[]{targetAmount};
    }

    private void OnItemCollect(ItemScriptableObject itemObject, int amount) {
        // Collections are ignored while the achievement is NONE, LOCKED or EXPIRED.
        if (achievement.StatusProperty.Value == AchievementStatusEnum.NONE
            || achievement.StatusProperty.Value == AchievementStatusEnum.LOCKED
            || achievement.StatusProperty.Value == AchievementStatusEnum.EXPIRED
        ) {
            return;
        }

        var isItemMatched = true;
        var isTagMatched = true;
        if (items != null && items.Count > 0) {
            // Null entries in the list are skipped; an item matches on an equal ItemId.
            isItemMatched = items.FirstOrDefault(item => item != null && item.ItemId == itemObject.ItemId) != null;
        }

        if (itemTags != null && itemTags.Count > 0) {
            // Any one configured tag on the item is enough.
            isTagMatched = itemTags.FirstOrDefault(tag => itemObject.ContainsTag(tag)) != null;
        }

        if (isItemMatched && isTagMatched) {
            // Progress grows by the quantity, so collecting 5 of a matching item toward a target
            // of 10 leaves progress at 5.
            achievement.ProgressProperty.Value += amount;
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
