/*
 * Turns gems of one type on the board into another type, either all of them or a random subset of
 * a configured size. The board is first scanned into a list of positions, which is optionally
 * shuffled and trimmed. The whole list then goes to CreateGemsImmediately in one call. The
 * position and gem overloads ignore their target and run the same board-wide change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JetBrains.Annotations;
using UnityEngine.Serialization;
using static SRF.SRFIListExtensions;

[Serializable]
public class ChangeGemEffect : NonTargetedEffect {
    [NotNull]
    [SerializeField]
    private GemScriptableObject gemToChangeFrom;

    [NotNull]
    [SerializeField]
    private GemScriptableObject gemToChangeTo;

    [SerializeField]
    private bool limitNoOfGemsReplaced = false;

    [SerializeField]
    private ProgressionValueInt noOfRandomGems = new ProgressionValueInt();

    #region BaseTargetEffectAbilityImplementation

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null) {
        // When OverrideWithPlayerLevel is set, both the subset size and the level of the created
        // gems come from level 1.
        if (OverrideWithPlayerLevel) {
            // We don't scale this one
            level = 1;
        }
        IList<Vector2Int> positionsOfGemTypeToBeRemoved = new List<Vector2Int>();
        for (int i = 0; i < Singleton<Boot>.Instance.GameStore.board.Width; i++) {
            for (int j = 0; j < Singleton<Boot>.Instance.GameStore.board.Height; j++) {
                if (Singleton<Boot>.Instance.GameStore.gemSimulationState[i, j] != null &&
                    Singleton<Boot>.Instance.GameStore.gemSimulationState[i, j].GemScript == gemToChangeFrom) {
                    positionsOfGemTypeToBeRemoved.Add(new Vector2Int(i, j));
                }
            }
        }

        // Shuffling before Take makes the kept positions random: with 5 matching gems and
        // noOfRandomGems 2, two random gems change. With fewer matches than the limit, all of them
        // change.
        if (limitNoOfGemsReplaced) {
            // Shuffle them randomly so we replace a random selection
            positionsOfGemTypeToBeRemoved = positionsOfGemTypeToBeRemoved.Shuffle();
            positionsOfGemTypeToBeRemoved = positionsOfGemTypeToBeRemoved.Take(noOfRandomGems.GetValue(level)).ToList();
        }

        Singleton<Boot>.Instance.GameStore.board.CreateGemsImmediately(gemToChangeTo, level,
            positionsOfGemTypeToBeRemoved);
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level) {
    }

    #endregion
}
