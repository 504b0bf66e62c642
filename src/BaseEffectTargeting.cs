/*
 * Supplies the board positions an effect targets, either around a given cell or chosen without
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class BaseEffectTargeting
{
    public abstract IList<Vector2Int> GetTargetPositions(Vector2Int position, int level);
    public abstract IList<Vector2Int> GetTargetPositions(int level);
}
