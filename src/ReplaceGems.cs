/*
 * Scans the whole board for candidate cells, shuffles them, and takes a level-dependent count. It
 * then hands the chosen cells to the board in one call. The position-targeted and gem-targeted
 * overloads ignore their target and run the same random replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Replaces a number of random replaceable gems on the board with one gem type. With gem types to
/// replace listed, only gems of those types are picked.
/// </summary>
[Serializable]
public class ReplaceGems : NonTargetedEffect
{
    [NotNull]
    [SerializeField]
    private GemScriptableObject gem;

    [SerializeField]
    private List<GemScriptableObject> gemsToReplace = new List<GemScriptableObject>();

    [SerializeField]
    private ProgressionValueInt noOfGems = new ProgressionValueInt();

    public List<BaseEffectScriptable> GetAllEffects()
    {
        return GemSimulation.GetAllEffects(gem);
    }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        var board = Boot.Instance.GameStore.board;
        var positions = new List<Vector2Int>();
        for (var x = 0; x < board.Width; x++)
        {
            for (var y = 0; y < board.Height; y++)
            {
                var gemSimulation = Boot.Instance.GameStore.gemSimulationState[x, y];
                // Skips empty cells, cells that cannot be replaced, and cells already holding the
                // target gem, so a replacement always changes the type. An empty gemsToReplace
                // list lets every other type qualify.
                if (gemSimulation != null && gemSimulation.CanBeReplaced && gemSimulation.GemScript != gem &&
                    (gemsToReplace.Count == 0 || gemsToReplace.Contains(gemSimulation.GemScript)))
                {
                    positions.Add(new Vector2Int(x, y));
                }
            }
        }

        // Ordering by a random key shuffles the candidates. Take caps the count at the number of
        // candidates, so with 3 candidates and a value of 5 all 3 are replaced, and a value of 0
        // or less replaces none.
        var replacedPositions = positions.OrderBy(_ => UnityEngine.Random.value).Take(noOfGems.GetValue(level)).ToList();
        // The chosen cells are handed to the board in a single call.
        board.CreateGemsImmediately(gem, level, replacedPositions);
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
    {
    }
}
