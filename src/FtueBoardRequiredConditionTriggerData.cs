/*
 * Board trigger data that lists other trigger data entries and exposes them only as an
 * IEnumerable.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(menuName = "Ftue/FtueBoardRequiredConditionTriggerData")]
public class FtueBoardRequiredConditionTriggerData : FtueBoardTriggerData
{
    [SerializeField] private List<FtueBoardTriggerData> requiredTriggerDataToComplete;

    #region Properties
    public IEnumerable<FtueBoardTriggerData> RequiredTriggerDataToComplete => requiredTriggerDataToComplete;
    #endregion
}
