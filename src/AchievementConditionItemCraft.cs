/*
 * Counts crafted items, one per OnItemCraft event, when the item passes the optional item and tag
 * filters; an empty or null filter accepts every item. Initialize also builds the description
 * parameters from targetAmount and the names of the configured items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionItemCraft : BaseAchievementConditionScriptable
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
        subscription?.Dispose();
        // Disposing the previous subscription first prevents duplicate handlers after a repeated
        // Initialize.
        subscription = Singleton<Boot>.Instance.GameStore.AchievementCollection.OnItemCraft.AsObservable()
            .Subscribe(OnItemCraft);

        // Each name is followed by a space, so items named "Axe" and "Rope" give "Axe Rope ". Null
        // entries are skipped, and an empty list gives an empty string.
        string itemsName = "";
        if (items != null && items.Count > 0) {
            foreach (var item in items) {
                if (item != null) {
                    itemsName += item.ItemName + " ";
                }
            }
        }
        paramList = new object[]{targetAmount, itemsName};
    }

    private void OnItemCraft(ItemScriptableObject itemObject) {
        // Events are ignored while the achievement is NONE, LOCKED or EXPIRED.
        if (achievement.StatusProperty.Value == AchievementStatusEnum.NONE
            || achievement.StatusProperty.Value == AchievementStatusEnum.LOCKED
            || achievement.StatusProperty.Value == AchievementStatusEnum.EXPIRED
        ) {
            return;
        }

        var isItemMatched = true;
        var isTagMatched = true;
        if (items != null && items.Count > 0) {
            isItemMatched = items.FirstOrDefault(item => item != null && item.ItemId == itemObject.ItemId) != null;
        }

        if (itemTags != null && itemTags.Count > 0) {
            // The tag filter passes when the item has at least one configured tag.
            isTagMatched = itemTags.FirstOrDefault(tag => itemObject.ContainsTag(tag)) != null;
        }

        if (isItemMatched && isTagMatched) {
            // Each craft adds one whatever the item, so a target of 3 needs three matching crafts.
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
