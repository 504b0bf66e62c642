/*
 * Lets an object react to a match from matched gem positions and a level, with or without a match
 * position.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IMatchEffectsObject
{
    void OnMatch(IList<Vector2Int> matchedGems, Vector2Int position, int level);
    void OnMatch(IList<Vector2Int> matchedGems, int level);
}
