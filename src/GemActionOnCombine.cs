using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs combine effects through a gem at a position.
/// </summary>
public class GemActionOnCombine : GemAction
{
    public string Id;
    public IList<BaseEffectScriptable> CombineEffects;
    public Vector2Int Position;
}
