/*
 * Counts pet feedings, one per OnPetFeed event whose pet passes the optional pet list by Guid and
 * the optional rarity list by Rarity; an empty or null list accepts any pet. IsSuccessful needs
 * STARTED status with progress at or above targetAmount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionPetFeed : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;

    [SerializeField] private List<PlayerObject> pets;

    [SerializeField] private List<RarityTypeComponent> rarities;

    private Achievement achievement;
    
    private object[] paramList;

    private IDisposable subscription;

    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;
        subscription?.Dispose();
        // Disposing the prior subscription keeps repeated Initialize calls from stacking handlers.
        subscription = Singleton<Boot>.Instance.GameStore.AchievementCollection.OnPetFeed.AsObservable()
            .Subscribe(OnFeed);

        paramList = new object[]{targetAmount};
    }

    private void OnFeed(PlayerObject petObject) {
        // Feedings while the achievement is NONE, LOCKED or EXPIRED are ignored.
        if (achievement.StatusProperty.Value == AchievementStatusEnum.NONE
            || achievement.StatusProperty.Value == AchievementStatusEnum.LOCKED
            || achievement.StatusProperty.Value == AchievementStatusEnum.EXPIRED
        ) {
            return;
        }

        var isPetMatched = true;
        var isRarityMatched = true;
        // A null pet bypasses both filters, so it counts even when pet or rarity lists are
        // configured.
        if (pets != null && pets.Count > 0 && petObject != null) {
            isPetMatched = pets.FirstOrDefault(pet => pet.Guid == petObject.Guid) != null;
        }

        if (rarities != null && rarities.Count > 0 && petObject != null) {
            isRarityMatched = rarities.FirstOrDefault(rarity => rarity.Rarity == petObject.Rarity) != null;
        }

        if (isPetMatched && isRarityMatched) {
            // Each feeding adds one, so feeding the same pet four times toward a target of 4
            // reaches it.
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
