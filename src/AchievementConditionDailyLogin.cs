/*
 * Counts logins on distinct UTC calendar days. Initialize always runs CheckLogin, and IsSuccessful
 * runs it again while the achievement is STARTED. CheckLogin compares today's UTC date with a Unix
 * timestamp stored in PlayerPrefs under the achievement id and adds one to progress when the dates
 * differ.
 */
using System;
using NetworkMessages;
using UniRx;
using JetBrains.Annotations;
using UnityEngine;

public class AchievementConditionDailyLogin : BaseAchievementConditionScriptable
{
    [SerializeField, NotNull] private PlayerDatabase playerDatabase;

    [SerializeField] private int targetAmount = 1;

    private const string PREFS_KEY_PREFIX = "DailyLogin_";

    private Achievement achievement;
    
    private object[] paramList;

    public override void Initialize(IAchievement achievement)
    {
        this.achievement = (Achievement) achievement;
        paramList = new object[]{targetAmount};
        CheckLogin();
    }

    private void CheckLogin() {
        var currentDate = DateTimeOffset.UtcNow;
        var playerId = PREFS_KEY_PREFIX + achievement.AchievementObject.AchievementId;
        
        // With nothing stored, the default "-1" parses to a moment before 1970, whose date never
        // equals today, so the first check counts. The stored value must be numeric for
        // long.Parse.
        DateTime lastLoginDate = DateTimeOffset.FromUnixTimeSeconds(long.Parse(
                PlayerPrefs.GetString(playerId, "-1"))).UtcDateTime;
        
        if (lastLoginDate.Date == currentDate.Date)
            return;
        
        // Saving the timestamp before raising progress makes a second check on the same UTC day
        // return early; checks at 23:50 and at 00:10 UTC the next day count twice.
        PlayerPrefs.SetString(playerId, currentDate.ToUnixTimeSeconds() + "");
        PlayerPrefs.Save();

        achievement.ProgressProperty.Value += 1;
        achievement.CheckCompletionAndUpdate();
    }
    
    public override bool IsSuccessful()
    {
        if (achievement.StatusProperty.Value == AchievementStatusEnum.STARTED) {
            CheckLogin();
            return achievement.Progress >= targetAmount;
        }

        return false;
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
