using System;
using UnityEngine;

/// <summary>
/// A number that grows by a fixed step for each level above 1.
/// </summary>
[Serializable]
public class ProgressionValueFloat
{
    [SerializeField] private float baseValue;
    [SerializeField] private float increasePerLevel;

    /// <summary>
    /// Levels below 1 give the base value.
    /// </summary>
    public float GetValue(int level)
    {
        return baseValue + increasePerLevel * Mathf.Max(level - 1, 0);
    }
}
