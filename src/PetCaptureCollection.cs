/*
 * Inspector-edited table of pet catch tuning: two scalar factors plus per-rarity resistance,
 * effectiveness and maximum chance values. The three getters share one rule: a rarity missing from
 * its dictionary reads as 0f instead of throwing.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

[CreateAssetMenu(menuName = "Player/PetCaptureCollection")]
public class PetCaptureCollection : SerializedScriptableObject
{
    public float MaxCatchResistanceReductionFactor => maxCatchResistanceReductionFactor;

    public float FailedAttemptSetbackPercent => failedAttemptSetbackPercent;

    [SerializeField]
    private float maxCatchResistanceReductionFactor = 3f;

    [SerializeField]
    private float failedAttemptSetbackPercent = 10f;

    /// <summary>
    /// Odin serializes these dictionaries, since Unity's own serializer does not handle Dictionary
    /// fields.
    /// </summary>
    [OdinSerialize]
    private Dictionary<RarityType, float> catchResistanceDictionary = new Dictionary<RarityType, float>();

    [OdinSerialize]
    private Dictionary<RarityType, float> catchEffectivenessDictionary = new Dictionary<RarityType, float>();

    [OdinSerialize]
    private Dictionary<RarityType, float> maxCatchChanceDictionary = new Dictionary<RarityType, float>();

    public float GetCatchResistance(RarityType type)
    {
        // For example, a rarity never added to this table returns 0f here, so callers get zero
        // resistance.
        if (catchResistanceDictionary.ContainsKey(type))
            return catchResistanceDictionary[type];
        return 0f;
    }

    public float GetCatchEffectiveness(RarityType type)
    {
        if (catchEffectivenessDictionary.ContainsKey(type))
            return catchEffectivenessDictionary[type];
        return 0f;
    }

    public float GetMaxCatchChance(RarityType type)
    {
        if (maxCatchChanceDictionary.ContainsKey(type))
            return maxCatchChanceDictionary[type];
        return 0f;
    }
}
