using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Catalog of every reward set, looked up by id.
/// </summary>
[CreateAssetMenu(menuName = "Systems/RewardSystem")]
public class RewardSystem : ScriptableObject
{
    [SerializeField]
    private List<RewardObject> rewardObjects = new List<RewardObject>();

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public static RewardObject GetRewardObject(string rewardId)
    {
        return Boot.Instance.RewardSystem.rewardObjects.FirstOrDefault(reward => reward.Id == rewardId);
    }
}
