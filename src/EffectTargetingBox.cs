/*
 * Lists the in-grid cells of a rectangle centered on a given or random cell. The center can be
 * left out, and so can cells whose gem type is excluded.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[System.Serializable]
public class EffectTargetingBox : BaseEffectTargeting
{
    [SerializeField]
    private int halfWidth;
    [SerializeField]
    private int halfHeight;
    [SerializeField]
    private bool excludeCenterPosition;
    
    [SerializeField]
    private HashSet<GemScriptableObject> excludeGems = new HashSet<GemScriptableObject>();

    public override IList<Vector2Int> GetTargetPositions(Vector2Int position, int level)
    {
        return GetTargets(position, level);
    }

    /// <summary>
    /// Random.Range with ints excludes its maximum, so the random center lands on a board cell.
    /// </summary>
    public override IList<Vector2Int> GetTargetPositions(int level)
    {
        Vector2Int position = new Vector2Int(
            Random.Range(0, Boot.Instance.GameStore.board.Width),
            Random.Range(0, Boot.Instance.GameStore.board.Height)
        );
        return GetTargets(position, level);
    }

    private IList<Vector2Int> GetTargets(Vector2Int position, int level)
    {
        IList<Vector2Int> targets = new List<Vector2Int>();
        
        // The box spans 2 * halfWidth + 1 columns and 2 * halfHeight + 1 rows before clipping.
        // With halfWidth 1 and halfHeight 1 at corner (0, 0), 4 cells remain, or 3 with the center
        // excluded.
        for (int x = position.x - halfWidth; x <= position.x + halfWidth; x++)
        {
            for (int y = position.y - halfHeight; y <= position.y + halfHeight; y++)
            {
                if (Board.IsInGrid(x, y))
                {
                    if (!excludeCenterPosition || (position.x != x || position.y != y))
                    {
                        // Empty cells are never excluded; only cells holding a gem whose script is
                        // in the set are skipped.
                        if (excludeGems != null)
                        {
                            var gemSimulation = Boot.Instance.GameStore.gemSimulationState[x, y];
                            if (gemSimulation != null && excludeGems.Contains(gemSimulation.GemScript))
                            {
                                continue;
                            }
                        }
                        targets.Add(new Vector2Int(x, y));
                    }
                }
            }
        }

        return targets;
    }
}
