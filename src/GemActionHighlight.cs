using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Highlights gems for a tutorial trigger, with pointer positions.
/// </summary>
public class GemActionHighlight : GemAction
{
    public List<Vector2Int> HighlightGems;
    public List<Vector3> PointerPosition;
    public string PlayerId;
    public string TriggerId;
    public string GemId;
    public bool ShouldDimBoardIfPossible;
}
