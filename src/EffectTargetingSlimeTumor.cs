/*
 * Collects the cells around a position and orders them so cells with the fewest slime or tumor
 * neighbours and board edges come first. The no-position overload uses a random cell in the board
 * rectangle as the centre. Sorting rescans each candidate's neighbourhood on every comparison.
 */
using System;
using System.Collections.Generic;
using Sirenix.Utilities;
using UnityEngine;

[Serializable]
public class EffectTargetingSlimeTumor : BaseEffectTargeting
{
    [SerializeField] private GemScriptableObject gemSlime;
    [SerializeField] private GemScriptableObject gemTumor;

    public override IList<Vector2Int> GetTargetPositions(Vector2Int position, int level)
    {
        IList<Vector2Int> targets = GetTargets(position, level);
        targets.Sort((positionA, positionB) =>
            GetNoOfUnDesirablePosition(positionA).CompareTo(GetNoOfUnDesirablePosition(positionB)));
        return targets;
    }

    public override IList<Vector2Int> GetTargetPositions(int level)
    {
        var position = new Vector2Int(
            UnityEngine.Random.Range(0, Boot.Instance.GameStore.board.Width),
            UnityEngine.Random.Range(0, Boot.Instance.GameStore.board.Height)
        );
        return GetTargetPositions(position, level);
    }

    private static IList<Vector2Int> GetTargets(Vector2Int position, int level)
    {
        IList<Vector2Int> targets = new List<Vector2Int>();

        // The centre itself is skipped and only in-grid cells are kept, so a centre in the corner
        // of a full grid yields 3 targets instead of 8.
        for (var x = position.x - 1; x <= position.x + 1; x++)
        {
            for (var y = position.y - 1; y <= position.y + 1; y++)
            {
                if (Board.IsInGrid(x, y))
                {
                    if (position.x != x || position.y != y)
                    {
                        targets.Add(new Vector2Int(x, y));
                    }
                }
            }
        }

        return targets;
    }

    private int GetNoOfUnDesirablePosition(Vector2Int position)
    {
        var count = 0;

        for (var x = position.x - 1; x <= position.x + 1; x++)
        {
            for (var y = position.y - 1; y <= position.y + 1; y++)
            {
                if (Board.IsInGrid(x, y))
                {
                    if (position.x != x || position.y != y)
                    {
                        IGemSimulation gemSimulation = Boot.Instance.GameStore.gemSimulationState[x, y];

                        // Each neighbour holding a slime or tumor gem adds 1 to the score.
                        if (Board.IsSameType(gemSlime, gemSimulation) || Board.IsSameType(gemTumor, gemSimulation))
                        {
                            count++;
                        }
                    }
                }
                else
                {
                    // Each out-of-grid neighbour also adds 1, so with no slime nearby an edge cell
                    // scores 3 and a corner cell 5, placing them after open interior cells that
                    // score 0.
                    count++;
                }
            }
        }

        return count;
    }
}
