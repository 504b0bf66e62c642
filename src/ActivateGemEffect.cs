/*
 * Activates every gem on the board built from one gem asset. When removal is set, it hands them
 * all to the board's combined activate-and-disable call. Otherwise it activates them one by one
 * with each gem's own modifiers. The targeted overloads ignore their position or gem and run the
 * same board-wide scan.
 */
using System;
using System.Collections.Generic;

using Sirenix.OdinInspector;

using UnityEngine;

using JetBrains.Annotations;
using UnityEngine.EventSystems;

[Serializable]
public class ActivateGemEffect : NonTargetedEffect
{
    [NotNull]
    [SerializeField] GemScriptableObject gemToActivate;
    [SerializeField] bool removeAfterActivate;

    /// <summary>
    /// Scans the whole board for gems of this asset and activates them in one call. Only with
    /// removeAfterActivate are they disabled too.
    /// </summary>
    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        List<Vector2Int> allPositions = new List<Vector2Int>();

        // The scan covers the full width-by-height grid, and empty cells are null, so the
        // null-conditional comparison skips them.
        for (int i = 0; i < Boot.Instance.GameStore.board.Width; i++)
        {
            for (int j = 0; j < Boot.Instance.GameStore.board.Height; j++)
            {
                if(Boot.Instance.GameStore.gemSimulationState[i, j]?.GemScript == gemToActivate)
                {
                    allPositions.Add(new Vector2Int(i, j));
                }
            }
        }

        // When removing, the whole list goes to the board at once and the per-gem loop below does
        // not run.
        if (removeAfterActivate)
        {
            Board.ActivateAndDisableGems(allPositions);
            return;
        }

        foreach (var position in allPositions)
        {
            var gem = Boot.Instance.GameStore.gemSimulationState[position.x, position.y];
            // Modifiers come from the gem itself through CalculateModifiers, and the null check
            // guards the second read of each cell.
            gem?.Activated(gem.CalculateModifiers());
        }
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    { }
}
