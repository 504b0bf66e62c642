/*
 * Targets the cells of one row where a gem can be placed, minus excluded columns. The row is the
 * configured rowNo for the no-position overload and the given position's row otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EffectTargetingSpecificRow : BaseEffectTargeting
{
    [SerializeField] private int rowNo;
    [SerializeField] private HashSet<int> excludeColumns = new HashSet<int>();

    public override IList<Vector2Int> GetTargetPositions(Vector2Int position, int level)
    {
        return GetTargets(position.y, level);
    }

    public override IList<Vector2Int> GetTargetPositions(int level)
    {
        return GetTargets(rowNo, level);
    }

    private IList<Vector2Int> GetTargets(int specificRow, int level)
    {
        IList<Vector2Int> targets = new List<Vector2Int>();

        for (var x = 0; x < Boot.Instance.GameStore.BoardConfig.Width; x++)
        {
            var newPos = new Vector2Int(x, specificRow);

            // The exclusion and IsInGrid checks short-circuit ahead of CanCreateGetGemAt, so the
            // gem array is never indexed at an off-grid cell.
            if (!excludeColumns.Contains(x) && Board.IsInGrid(newPos.x, newPos.y) &&
                CanCreateGetGemAt(newPos))
            {
                targets.Add(new Vector2Int(x, specificRow));
            }
        }

        return targets;
    }

    private static bool CanCreateGetGemAt(Vector2Int position)
    {
        IGemSimulation gem = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
        // An empty cell, or one whose gem reports CanBeReplaced, counts as free.
        return gem == null || gem.CanBeReplaced;
    }
}
