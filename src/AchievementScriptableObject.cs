/*
 * Asset for an achievement that can have several levels. Unlock conditions, complete conditions,
 * reward lists and priorities are parallel lists indexed by level. Each per-level accessor first
 * checks that the list exists and that the level is below its count; otherwise it returns null,
 * zero or an empty string instead of indexing. The description combines the localized description
 * format with the complete condition's parameters, and tags mark membership in groups such as
 * dailies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Sirenix.OdinInspector;
using Sirenix.Utilities;

using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu(menuName = "Achievement/Achievement")]
public class AchievementScriptableObject : SerializedScriptableObject
{
    [SerializeField] private List<BaseAchievementConditionScriptable> unlockConditions = new List<BaseAchievementConditionScriptable>();
    [SerializeField] private List<BaseAchievementConditionScriptable> completeConditions = new List<BaseAchievementConditionScriptable>();
    /// <summary>
    /// One reward list per level, stored as a list of lists; nested lists rely on the Odin
    /// serialization that SerializedScriptableObject provides.
    /// </summary>
    [SerializeField] private List<List<RewardData>> rewards = new List<List<RewardData>>();
    [SerializeField] private List<int> priorities = new List<int>();
    [SerializeField] private List<ObjectTag> tags = new List<ObjectTag>();
    [SerializeField, ReadOnly] private string achievementId;
    [SerializeField] private bool resetOnComplete;
    [SerializeField] private int keysRequired = 0;
    public string AchievementId => achievementId;

    [Sirenix.OdinInspector.ReadOnly, ShowInInspector]
    public string AchievementName => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedAchievementNameID);

    [Sirenix.OdinInspector.ReadOnly, ShowInInspector]
    public string AchievementDescription => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedAchievementDescriptionID);
    
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    public string LocalizedAchievementNameID;
    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    public string LocalizedAchievementDescriptionID;

    #region Properties
    public bool ResetOnComplete => resetOnComplete;
    /// <summary>
    /// True when this achievement's tags include the daily tag held by the AchievementSystem
    /// reached through the Boot singleton.
    /// </summary>
    public bool HasExpiry => ContainsTag(Singleton<Boot>.Instance.AchievementSystem.dailyTag);
    public int KeysRequired => keysRequired;
    #endregion
    #region Class functions
    /// <summary>
    /// With two unlock conditions, for example, level 1 returns the second one and level 2 returns
    /// null.
    /// </summary>
    public BaseAchievementConditionScriptable UnlockCondition(int level)
    {
        if (unlockConditions == null || level >= unlockConditions.Count)
        {
            return null;
        }
        return unlockConditions[level];
    }

    public BaseAchievementConditionScriptable CompleteCondition(int level)
    {
        if (completeConditions == null || level >= completeConditions.Count)
        {
            return null;
        }
        return completeConditions[level];
    }

    public IList<RewardData> Rewards(int level)
    {
        if (rewards == null || level >= rewards.Count)
        {
            return null;
        }
        return rewards[level];
    }
    
    public int Priority(int level)
    {
        if (priorities == null || level >= priorities.Count)
        {
            return 0;
        }
        return priorities[level];
    }
    
    /// <summary>
    /// The localized description is used as a string.Format pattern and filled with the condition's
    /// DescriptionParams; a placeholder index beyond those parameters makes string.Format throw.
    /// </summary>
    public string GetDescription(int level)
    {
        if (completeConditions == null || level >= completeConditions.Count)
        {
            return string.Empty;
        }
        return completeConditions[level].GetDescription(AchievementDescription);
    }
    
    public int GetTarget(int level)
    {
        if (completeConditions == null || level >= completeConditions.Count)
        {
            return 0;
        }
        return completeConditions[level].Target();
    }
    
    /// <summary>
    /// Tags are compared with ==, and the result is checked against null, so passing null always
    /// returns false.
    /// </summary>
    public bool ContainsTag(ObjectTag tag) => tags.FirstOrDefault(x => x == tag) != null;
    
    /// <summary>
    /// True when the two lists share at least one tag; an empty tagList gives false.
    /// </summary>
    public bool ContainsTag(List<ObjectTag> tagList) => tags.Intersect(tagList).Any();
    #endregion
}
