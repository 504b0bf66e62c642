using System;
using UnityEngine;

/// <summary>
/// A whole number that grows by a fixed step for each level above 1.
/// </summary>
[Serializable]
public class ProgressionValueInt
{
    [SerializeField] private int baseValue;
    [SerializeField] private int increasePerLevel;

    public int BaseValue => baseValue;

    /// <summary>
    /// Levels below 1 give the base value.
    /// </summary>
    public int GetValue(int level)
    {
        return baseValue + increasePerLevel * Mathf.Max(level - 1, 0);
    }
}
