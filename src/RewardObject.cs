using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// A set of rewards, such as a chest's content or an enemy's loot.
/// </summary>
[CreateAssetMenu(menuName = "Reward/RewardObject")]
public class RewardObject : SerializedScriptableObject
{
    [SerializeField, HideInInspector]
    private string id;
    [SerializeField]
    private List<RewardData> rewardData = new List<RewardData>();

    public string Id => id;
    public IReadOnlyList<RewardData> RewardData => rewardData;
}
