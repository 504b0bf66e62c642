using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One trait slot of a pet: the traits it may roll and their weights.
/// </summary>
[Serializable]
public class TraitPoolEntry
{
    [SerializeField]
    private List<(TraitObject TraitObject, int Weight)> pool = new List<(TraitObject TraitObject, int Weight)>();

    public List<(TraitObject TraitObject, int Weight)> Pool => pool;
}
