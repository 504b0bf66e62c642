/*
 * Succeeds when an achievement completes: any achievement if achievementId is empty, otherwise the
 * named one, checked first against its current status and then watched through the collection's
 * completion stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionAchievementComplete : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private string achievementId;

    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [LocalizationRequired]
    [ValueDropdown(nameof(LocalizationValues))]
    public string LocalizedDescID;
    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    
    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }

    private IDisposable disposable;
    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        // With no id, the first completion of any achievement satisfies the condition.
        if (string.IsNullOrEmpty(achievementId))
        {
            disposable?.Dispose();
            disposable = Boot.Instance.GameStore.AchievementCollection.OnAchievementComplete.AsObservable().Subscribe(_ =>
            {
                OnSuccess();
            });
        }
        else
        {
            var matchingAchievement = Boot.Instance.GameStore.AchievementCollection.Achievements.FirstOrDefault(achievement => achievement.AchievementObject.AchievementId == achievementId);
            // A missing achievement yields null here, which is not COMPLETED, so it falls through
            // to waiting on the completion stream.
            if (matchingAchievement?.StatusProperty.Value == NetworkMessages.AchievementStatusEnum.COMPLETED)
            {
                OnSuccess();
            }
            else
            {
                // Any earlier subscription is disposed first, so repeated Initialize calls leave
                // one listener.
                disposable?.Dispose();
                disposable = Boot.Instance.GameStore.AchievementCollection.OnAchievementComplete.AsObservable().Where(achievement => achievement == achievementId).Subscribe(_ =>
                {
                    OnSuccess();
                });
            }
        }
    }

    /// <summary>
    /// Drops the completion listener before reporting success, so later completions do not report
    /// again.
    /// </summary>
    public override void OnSuccess()
    {
        disposable?.Dispose();
        base.OnSuccess();
    }
}
