/*
 * Counts pet catches. Each OnPetCatch event passes the caught pet and the item used, and progress
 * rises by one when the pet matches the optional pet and rarity lists and the item matches the
 * optional item list. IsSuccessful requires STARTED status and progress at or above targetAmount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionPetCatch : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;

    [SerializeField] private List<PlayerObject> pets;

    [SerializeField] private List<RarityTypeComponent> rarities;

    [SerializeField] private List<ItemScriptableObject> items;

    private Achievement achievement;
    
    private object[] paramList;

    private IDisposable subscription;

    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;
        // Disposing the old subscription first stops repeated Initialize calls from counting a
        // catch twice.
        subscription?.Dispose();
        subscription = Singleton<Boot>.Instance.GameStore.AchievementCollection.OnPetCatch.AsObservable()
            .Subscribe(evt => OnCatch(evt.Item1, evt.Item2));

        paramList = new object[]{targetAmount};
    }

    private void OnCatch(PlayerObject petObject, ItemScriptableObject itemObject) {
        // Catches are ignored while the achievement is NONE, LOCKED or EXPIRED.
        if (achievement.StatusProperty.Value == AchievementStatusEnum.NONE
            || achievement.StatusProperty.Value == AchievementStatusEnum.LOCKED
            || achievement.StatusProperty.Value == AchievementStatusEnum.EXPIRED
        ) {
            return;
        }

        var isPetMatched = true;
        var isRarityMatched = true;
        var isItemMatched = true;
        // A null pet skips both the pet and rarity filters, and a null item skips the item filter,
        // so such a catch counts whenever the remaining filters pass.
        if (pets != null && pets.Count > 0 && petObject != null) {
            isPetMatched = pets.FirstOrDefault(pet => pet.Guid == petObject.Guid) != null;
        }

        if (rarities != null && rarities.Count > 0 && petObject != null) {
            isRarityMatched = rarities.FirstOrDefault(rarity => rarity.Rarity == petObject.Rarity) != null;
        }

        if (items != null && items.Count > 0 && itemObject != null) {
            // For example, with only an item list configured, a catch made without an item still
            // adds one.
            isItemMatched = items.FirstOrDefault(item => item.ItemId == itemObject.ItemId) != null;
        }

        if (isPetMatched && isRarityMatched && isItemMatched) {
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
