using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A match effect set off by matched gems; Position stays null when the match has no anchor.
/// </summary>
public class GemActionMatchEffect : GemAction
{
    public string MatchEffectId;
    public IList<Vector2Int> MatchedGems;
    public Vector2Int? Position;
    public int Level;
}
