using UnityEngine;

/// <summary>
/// Moves a gem to a cell; IsLeavingHole also empties the cell it leaves.
/// </summary>
public class GemActionUpdatePosition : GemAction
{
    public string Id;
    public Vector2Int Position;
    public bool IsLeavingHole;
}
