/*
 * Lists a vertical run of height cells that starts at a given or random cell and goes up in y,
 * clipped to the grid.
 */
using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine;

[System.Serializable]
public class EffectTargetingColumnHeight : BaseEffectTargeting
{
    [SerializeField]
    private int height;

    [SerializeField]
    private List<int> excludeColumns = new List<int>();
    
    public override IList<Vector2Int> GetTargetPositions(Vector2Int position, int level)
    {
        return GetTargets(position, level);
    }

    public override IList<Vector2Int> GetTargetPositions(int level)
    {
        // Random starts pick a column outside excludeColumns and a start row that lets the run
        // fit. A board height of 8 and a run of 3 give starts 0 to 5, ending at row 7 at most.
        List<int> cols = Enumerable.Range(0, Boot.Instance.GameStore.board.Width).Except(excludeColumns).ToList();
        Vector2Int position = new Vector2Int(
            cols.RandomOrDefault(),
            Random.Range(0, Boot.Instance.GameStore.board.Height - height + 1)
        );
        return GetTargets(position, level);
    }

    private IList<Vector2Int> GetTargets(Vector2Int position, int level)
    {
        IList<Vector2Int> targets = new List<Vector2Int>();

        for (int y = position.y; y < position.y + height; y++)
        {
            if (Board.IsInGrid(position.x, y))
            {
                targets.Add(new Vector2Int(position.x, y));
            }
        }

        return targets;
    }
}
