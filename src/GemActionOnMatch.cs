using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a gem's match with the gems matched alongside it.
/// </summary>
public class GemActionOnMatch : GemAction
{
    public string Id;
    public IList<IGemSimulation> MatchList;
    public Vector2Int PositionA;
    public int MatchLevel;
}
