/*
 * Lists the in-grid cells of a plus shape: halfHeight cells above and below and halfWidth cells
 * left and right of a given or random center.
 */
using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine;

[System.Serializable]
public class EffectTargetingCross : BaseEffectTargeting
{
    [SerializeField]
    private int halfWidth;

    [SerializeField]
    private int halfHeight;

    public override IList<Vector2Int> GetTargetPositions(Vector2Int position, int level)
    {
        return GetTargets(position, level);
    }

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
        // The set keeps the center, which both arms cover, only once: halfWidth 2 and halfHeight 1
        // away from the edges give 5 + 3 - 1 = 7 cells.
        HashSet<Vector2Int> targets = new HashSet<Vector2Int>();

        // Adding the center on its own keeps it even when a negative half-size stops an arm loop
        // from running.
        if (Board.IsInGrid(position))
        {
            targets.Add(position);            
        }
        
        for (int y = position.y - halfHeight; y <= position.y + halfHeight; y++)
        {
            if (Board.IsInGrid(position.x, y))
            {
                targets.Add(new Vector2Int(position.x, y));
            }
        }
        
        for (int x = position.x - halfWidth; x <= position.x + halfWidth; x++)
        {
            if (Board.IsInGrid(x, position.y))
            {
                targets.Add(new Vector2Int(x, position.y));
            }
        }

        return targets.ToList();
    }
}
