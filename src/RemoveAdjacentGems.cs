/*
 * Destroys the targeted gem and every in-grid cell around it, a 3 by 3 block, in one board call.
 * The effect needs a target, and a cell is a valid target only when it holds a gem. The level-only
 * and position-effect overloads do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RemoveAdjacentGems : BaseEffectScriptable
{
    [SerializeField]
    bool canDestroyIndestructible;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        var gem = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
        if (gem == null)
        {
            return;
        }

        ApplyAbilityEffect(gem, level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        OnGemSelected(gemSimulation);
    }

    private void OnGemSelected(IGemSimulation gem)
    {
        if (gem == null)
        {
            return;
        }

        var gemPositions = new List<Vector2Int>();
        // Offsets from -1 to 1 on both axes include the centre cell. At a corner only 4 of the 9
        // cells are inside the grid, and only those are kept.
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                Vector2Int adjascentPosition = new Vector2Int(gem.Position.x + i, gem.Position.y + j);
                if(Board.IsInGrid(adjascentPosition))
                    gemPositions.Add(adjascentPosition);
            }
        }
        // The indestructible flag is passed through to the board unchanged.
        Boot.Instance.GameStore.board.DestroyGems(gemPositions, canDestroyIndestructible);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
    }

    public override bool RequiresTarget()
    {
        return true;
    }

    public override bool IsValidTarget(Vector2Int position)
    {
        return Boot.Instance.GameStore.gemSimulationState[position.x, position.y] != null;
    }
}
