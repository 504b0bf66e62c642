/*
 * Tracks damage dealt within one block. OnBlockStart zeroes the accumulator, OnDamage adds hits on
 * matching targets, and OnBlockEnd's Resolve writes the total into progress. Progress is replaced,
 * not added to, so it reflects the latest block that dealt damage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionDamageDeal : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;

    [SerializeField] private List<PlayerObject> targets;

    private Achievement achievement;
    
    private object[] paramList;

    private CompositeDisposable disposable;

    private int accumulator;

    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;

        // Reusing and clearing the composite disposes earlier subscriptions, so a repeated
        // Initialize leaves one set of handlers.
        disposable ??= new CompositeDisposable();
        disposable.Clear();

        var achievementCollection = Singleton<Boot>.Instance.GameStore.AchievementCollection;

        achievementCollection.OnDamageDeal.AsObservable().Subscribe(evt => OnDamage(evt.Item1, evt.Item2)).AddTo(disposable);

        achievementCollection.OnBlockStart.AsObservable().Subscribe(evt => accumulator = 0).AddTo(disposable);
        
        achievementCollection.OnBlockEnd.AsObservable().Subscribe(evt => Resolve()).AddTo(disposable);

        paramList = new object[]{targetAmount};
    }

    private void OnDamage(PlayerObject targetObject, int damage) {
        var isTargetMatched = false;
        // With no configured targets, only hits on the current enemy's PlayerObject count,
        // compared by Guid.
        if (targets == null || targets.Count == 0) {
            isTargetMatched = Singleton<Boot>.Instance.GameStore.Enemy.Reference.Value.PlayerObject.Guid == targetObject.Guid;
        } else {
            isTargetMatched = targets.FirstOrDefault(target => target.Guid == targetObject.Guid) != null;
        }

        if (isTargetMatched) {
            accumulator += damage;
        }
    }
    
    private void Resolve() {
        // A block with no matching damage leaves the previous progress untouched.
        if (accumulator == 0)
            return;
        
        // For example, hits of 40 and 70 in one block give progress 110, which meets a target of
        // 100; a later block dealing 30 would set progress to 30.
        achievement.ProgressProperty.Value = accumulator;
        achievement.CheckCompletionAndUpdate();

        accumulator = 0;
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
