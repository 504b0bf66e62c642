/*
 * Targets every grid cell whose current gem uses one of the configured gem scripts; both overloads
 * ignore any given position and pass the full match list through Shuffle before returning it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EffectTargetingGemTypes : BaseEffectTargeting
{
    [SerializeField] HashSet<GemScriptableObject> gemTypes = new HashSet<GemScriptableObject>();

    public override IList<Vector2Int> GetTargetPositions(Vector2Int position, int level)
    {
        return GetTargets(level).Shuffle();
    }

    public override IList<Vector2Int> GetTargetPositions(int level)
    {
        return GetTargets(level).Shuffle();
    }

    private IList<Vector2Int> GetTargets(int level)
    {
        IList<Vector2Int> targets = new List<Vector2Int>();

        // Scans the whole Width by Height rectangle and relies on Board.IsInGrid to drop cells
        // outside the playable grid.
        for (var x = 0; x < Boot.Instance.GameStore.board.Width; x++)
        {
            for (var y = 0; y < Boot.Instance.GameStore.board.Height; y++)
            {
                if (Board.IsInGrid(x, y))
                {
                    IGemSimulation gemSimulation = Boot.Instance.GameStore.gemSimulationState[x, y];

                    // Empty cells hold null and are skipped before the lookup in gemTypes.
                    if (gemSimulation != null && gemTypes.Contains(gemSimulation.GemScript))
                    {
                        targets.Add(new Vector2Int(x, y));
                    }
                }
            }
        }

        return targets;
    }
}
