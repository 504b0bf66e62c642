/*
 * Succeeds once the progress of the achievement tied to achievementObject reaches count; with no
 * matching achievement it never subscribes and stays unsuccessful.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionBattleWin : BaseFtueConditionScriptable
{
    [NotNull] [SerializeField] private AchievementScriptableObject achievementObject;
    [SerializeField] private int count = 1;

    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [LocalizationRequiredAttribute]
    [ValueDropdown(nameof(LocalizationValues))]
    public string LocalizedDescID;
    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    
    private IDisposable subscription;
    
    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        subscription?.Dispose();

        var achievement = Boot.Instance.GameStore.AchievementCollection.Achievements.FirstOrDefault(x =>
            x.AchievementObject == this.achievementObject);

        if (achievement != null)
        {
            // Progress is both subscribed and checked directly; the isSuccessful check in OnWin
            // keeps the two paths from reporting success twice.
            subscription = achievement.ProgressProperty.Subscribe(OnWin);
            OnWin(achievement.Progress);
        }
    }

    /// <summary>
    /// For example, with count 3, progress 2 does nothing, while progress 3 or more reports success
    /// and ends the subscription.
    /// </summary>
    private void OnWin(int win)
    {
        if (win >= count)
        {
            if (!isSuccessful)
            {
                base.OnSuccess();
            }
            subscription?.Dispose();
        }
    }

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }
}
