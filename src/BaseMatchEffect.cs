/*
 * Abstract effect applied to a list of matched gem positions at a level, with an optional extra
 * position.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class BaseMatchEffect
{
    public abstract void ApplyEffect(IList<Vector2Int> matchedGems, int level);
    public abstract void ApplyEffect(IList<Vector2Int> matchedGems, Vector2Int position, int level);

}
