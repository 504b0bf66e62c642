/*
 * Counts won battles for the bound achievement: each OnBattleWin adds one to progress and sends a
 * check and update, and success needs STARTED status with progress at least targetAmount.
 */
using System;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class AchievementConditionBattleWin : BaseAchievementConditionScriptable
{
    [SerializeField] private int targetAmount = 1;
    private Achievement achievement;
    private object[] paramList;
    private IDisposable subscription;
    
    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;
        subscription?.Dispose();
        subscription = Boot.Instance.GameStore.AchievementCollection.OnBattleWin.AsObservable().Subscribe(evt => { OnWin();});
        paramList = new object[] {targetAmount};
    }

    private void OnWin()
    {
        // Progress rises even when the achievement is not STARTED, and CheckCompletionAndUpdate
        // still sends it to the server.
        achievement.ProgressProperty.Value += 1;
        achievement.CheckCompletionAndUpdate();
    }

    public override bool IsSuccessful()
    {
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
