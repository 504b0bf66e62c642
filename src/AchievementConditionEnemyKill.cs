/*
 * Counts enemy kills. Each OnKill event carries a character id, which is looked up in
 * PlayerEntityState.PlayerEntities and tested against optional enemy, rarity and level filters
 * before progress rises by one. Empty or null filter lists, and a levelOffset of zero or less,
 * accept every kill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionEnemyKill : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;

    [SerializeField] private List<PlayerObject> enemies;

    [SerializeField] private List<RarityTypeComponent> rarities;

    /// <summary>
    /// A value above zero enables the level filter and replaces targetAmount as the description
    /// parameter.
    /// </summary>
    [SerializeField] private int levelOffset = -1;

    private Achievement achievement;
    
    private object[] paramList;

    private IDisposable subscription;

    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;
        // Disposing the old subscription first keeps repeated Initialize calls from counting each
        // kill more than once.
        subscription?.Dispose();
        subscription = Singleton<Boot>.Instance.GameStore.AchievementCollection.OnKill.AsObservable().Subscribe(OnKill);

        if (levelOffset > 0) {
            paramList = new object[]{levelOffset};
        } else {
            paramList = new object[]{targetAmount};
        }
    }

    private void OnKill(string characterId) {
        // Kills are ignored while the achievement is NONE, LOCKED or EXPIRED; any other status
        // lets them count.
        if (achievement.StatusProperty.Value == AchievementStatusEnum.NONE
            || achievement.StatusProperty.Value == AchievementStatusEnum.LOCKED
            || achievement.StatusProperty.Value == AchievementStatusEnum.EXPIRED
        ) {
            return;
        }

        // Ids missing from the entity table are ignored.
        if (!PlayerEntityState.PlayerEntities.TryGetValue(characterId, out var enemyEntity)) {
            return;
        }

        var isEnemyMatched = true;
        var isRarityMatched = true;
        var isLevelOffsetMatched = true;
        if (enemies != null && enemies.Count > 0) {
            isEnemyMatched = enemies.FirstOrDefault(enemy => enemy.Guid == enemyEntity.PlayerObject.Guid) != null;
        }

        if (rarities != null && rarities.Count > 0) {
            isRarityMatched = rarities.FirstOrDefault(rarity => rarity.Rarity == enemyEntity.PlayerObject.Rarity) != null;
        }

        if (levelOffset > 0) {
            // For example, with the player at level 10 and levelOffset 3, only enemies of level 13
            // or higher count.
            isLevelOffsetMatched = enemyEntity.Level >= Singleton<Boot>.Instance.GameStore.Player.Level + levelOffset;
        }

        if (isEnemyMatched && isRarityMatched && isLevelOffsetMatched) {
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
