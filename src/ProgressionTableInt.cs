using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Whole numbers listed one per step, such as the cost of each trait reroll.
/// </summary>
[Serializable]
public class ProgressionTableInt
{
    [SerializeField] private List<int> values = new List<int>();

    /// <summary>
    /// Steps past the end give the last value; an empty table gives 0.
    /// </summary>
    public int GetValue(int step)
    {
        if (values.Count == 0)
        {
            return 0;
        }

        return values[Mathf.Clamp(step, 0, values.Count - 1)];
    }

    public int Count() => values.Count;
}
