/*
 * Asset that holds the full achievement list, the daily and trophy tags and a daily limit that
 * defaults to 3. GetAchievement looks up an achievement by its ID.
 */
using System.Collections.Generic;
using System.Linq;

using Sirenix.OdinInspector;

using UnityEngine;

[CreateAssetMenu(menuName = "Achievement/AchievementSystem")]
public class AchievementSystem : ScriptableObject
{
    #region Serialized Variables

    [SerializeField] public int maxDailies = 3;
    [SerializeField] private List<AchievementScriptableObject> allAchievements = new List<AchievementScriptableObject>();
    [SerializeField] public ObjectTag dailyTag;
    [SerializeField] public ObjectTag trophyTag;

    #endregion
    #region Properties
    public IEnumerable<AchievementScriptableObject> AllAchievements => allAchievements;
    #endregion
    #region Class functions
    public AchievementScriptableObject GetAchievement(string achievementId)
    {

        // Searches the list in order; for duplicate IDs it returns the first match, and it returns
        // null when nothing matches.
        return allAchievements.FirstOrDefault(achievement => achievement.AchievementId == achievementId);
    }
    #endregion
}
