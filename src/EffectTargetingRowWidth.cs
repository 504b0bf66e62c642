/*
 * Targets a horizontal run of width cells on one row, starting either at a given position or at a
 * random start column on a non-excluded row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine;

[Serializable]
public class EffectTargetingRowWidth : BaseEffectTargeting
{
    [SerializeField] private int width;

    [SerializeField] private List<int> excludeRows = new List<int>();

    public override IList<Vector2Int> GetTargetPositions(Vector2Int position, int level)
    {
        return GetTargets(position, level);
    }

    public override IList<Vector2Int> GetTargetPositions(int level)
    {
        var validRows = Enumerable.Range(0, Boot.Instance.GameStore.board.Height)
            .Except(excludeRows)
            .ToList();

        // The exclusive upper bound keeps the run on the board: with Width 8 and width 3 the start
        // is 0 to 5, so the run ends at column 7 at most.
        var newPos = new Vector2Int(
            UnityEngine.Random.Range(0, Boot.Instance.GameStore.board.Width - width + 1),
            validRows.RandomOrDefault()
        );

        return GetTargets(newPos, level);
    }

    private IList<Vector2Int> GetTargets(Vector2Int position, int level)
    {
        IList<Vector2Int> targets = new List<Vector2Int>();

        // Cells that fail Board.IsInGrid are dropped, so a run from a caller-supplied position
        // near the edge comes back shorter than width.
        for (var x = position.x; x < position.x + width; x++)
        {
            if (Board.IsInGrid(x, position.y))
            {
                targets.Add(new Vector2Int(x, position.y));
            }
        }

        return targets;
    }
}
