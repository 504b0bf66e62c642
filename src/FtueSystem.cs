using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Catalog of the tutorial steps and board triggers, looked up by id.
/// </summary>
[CreateAssetMenu(menuName = "Systems/FtueSystem")]
public class FtueSystem : ScriptableObject
{
    [SerializeField]
    private List<FtueScriptableObject> allFtues = new List<FtueScriptableObject>();
    [SerializeField]
    private List<FtueBoardTriggerData> allFtueBoardTriggers = new List<FtueBoardTriggerData>();
    /// <summary>
    /// Abilities whose gems never get a first-time tooltip.
    /// </summary>
    [SerializeField]
    private List<AbilityScriptableObject> ftueDefaultGemToolTipExcludedAbilities = new List<AbilityScriptableObject>();

    public IEnumerable<FtueScriptableObject> AllFtues => allFtues;
    public IEnumerable<FtueBoardTriggerData> AllFtueBoardTriggers => allFtueBoardTriggers;
    public IEnumerable<AbilityScriptableObject> FtueDefaultGemToolTipExcludedAbilities => ftueDefaultGemToolTipExcludedAbilities;

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public FtueScriptableObject GetFtue(string ftueId)
    {
        return allFtues.FirstOrDefault(ftue => ftue.FtueId == ftueId);
    }

    public FtueBoardTriggerData GetFtueBoardTriggerData(string triggerId)
    {
        return allFtueBoardTriggers.FirstOrDefault(trigger => trigger.Guid == triggerId);
    }
}
