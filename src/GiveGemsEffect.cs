/*
 * Attaches the configured match, end-turn and position effects to gems in randomly chosen board
 * cells, and also sets their level and, optionally, their destructibility. Every entry point,
 * including ApplyPositionEffect, runs the same random selection. GetAllEffects returns the three
 * lists merged without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class GiveGemsEffect : NonTargetedEffect
{
    /// <summary>
    /// Filled on the first call to GetAllEffects and kept afterwards, so later changes to the three
    /// lists are not reflected.
    /// </summary>
    private List<BaseEffectScriptable> allEffects;

    [SerializeField] List<BaseEffectScriptable> matchEffects = new List<BaseEffectScriptable>();
    [SerializeField] List<BaseEffectScriptable> endTurnEffects = new List<BaseEffectScriptable>();
    [SerializeField] List<BaseEffectScriptable> positionEffects = new List<BaseEffectScriptable>();

    [SerializeField] ProgressionValueInt noOfRandomGems = new ProgressionValueInt();
    
    /// <summary>
    /// Null leaves each gem's destructibility as it is, while true or false is applied to every
    /// chosen gem.
    /// </summary>
    [SerializeField] private bool? isDestructible = null;

    public List<BaseEffectScriptable> GetAllEffects()
    {
        if (allEffects == null)
        {
            allEffects = matchEffects
                .Union(endTurnEffects)
                .Union(positionEffects)
                .ToList();
        }

        return allEffects;
    }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        foreach (var vec in GenerateListOfRandomPos(noOfRandomGems.GetValue(level)))
        {
            IGemSimulation gem = Boot.Instance.GameStore.gemSimulationState[vec.x, vec.y];
            // Empty cells are skipped, so fewer than noOfRandomGems gems may be changed.
            if (gem != null)
            {
                foreach (var effect in matchEffects)
                {
                    gem.AddMatchEffect(effect);
                }

                foreach (var effect in endTurnEffects)
                {
                    gem.AddEndTurnEffect(effect);
                }

                foreach (var effect in positionEffects)
                {
                    gem.AddPositionEffect(effect);
                }

                gem.SetLevel(level);
                
                if (isDestructible != null)
                {
                    gem.SetIsDestructible(isDestructible.Value);
                }
            }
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
    {
        ApplyAbilityEffect(level);
    }

    private IEnumerable<Vector2Int> GenerateListOfRandomPos(int numOfRandomPositions)
    {
        int sizeX = Boot.Instance.GameStore.board.Width;
        int sizeY = Boot.Instance.GameStore.board.Height;

        var allVectors = new HashSet<Vector2Int>();

        // Stops at the smaller of the requested count and the board area, so asking for 20 on a
        // 4x4 board returns all 16 cells, and a count of 0 or less returns none.
        while (allVectors.Count < (sizeX * sizeY) && allVectors.Count < numOfRandomPositions)
        {
            Vector2Int vector = new Vector2Int(UnityEngine.Random.Range(0, sizeX), UnityEngine.Random.Range(0, sizeY));
            // The set drops repeated picks, so the loop keeps drawing until it has enough distinct
            // cells.
            allVectors.Add(vector);
        }

        return allVectors;
    }
}
