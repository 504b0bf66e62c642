/*
 * Creates gems drawn from a configured set at random cells of a level-based targeting pattern that
 * has no origin position, and can chain a targeted effect onto each created cell. SelectGemFromSet
 * picks a type, optionally only among set members absent from the board. The pick is kept in
 * selectedGem for GetAllEffects and HasSpecialGemHealth. Every overload runs the level-only
 * version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using static SRF.SRFIListExtensions;

[Serializable]
public class CreateGemSetEffect : NonTargetedEffect {
    public List<BaseEffectScriptable> GetAllEffects() {
        if (selectedGem != null) {
            return GemSimulation.GetAllEffects(selectedGem);
        }

        return new List<BaseEffectScriptable>();
    }

    public bool HasSpecialGemHealth() {
        return selectedGem != null && selectedGem.GemHealthProgression.BaseValue > 0;
    }

    [NotNull]
    [SerializeField]
    private HashSet<GemScriptableObject> gemSet = new HashSet<GemScriptableObject>();

    [NotNull]
    [SerializeField]
    private ProgressionValueInt noOfRandomGems = new ProgressionValueInt();

    [NotNull]
    [SerializeField]
    private BaseEffectTargeting effectTargeting = new EffectTargetingBox();

    [SerializeField]
    private bool createOnlyIfNoExist = false;

    /// <summary>
    /// Optional; when set, it is applied at each cell right after a gem is created there.
    /// </summary>
    [SerializeField]
    private TargetedEffect additionalTargetedEffect;

    /// <summary>
    /// When false, every cell in one application gets the same type; when true, a new type is drawn
    /// after each creation.
    /// </summary>
    [SerializeField]
    private bool reselectGemForEveryPosition;

    private GemScriptableObject selectedGem;

    private GemScriptableObject SelectGemFromSet() {
        var validGems = new List<GemScriptableObject>();
        if (createOnlyIfNoExist) {
            foreach (GemScriptableObject gem in gemSet) {
                if (!Board.HasGemOnBoard(gem)) {
                    validGems.Add(gem);
                }
            }
        }
        else {
            validGems.AddRange(gemSet);
        }

        return validGems.RandomOrDefault();
    }

    #region BaseTargetEffectAbilityImplementation

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null) {
        selectedGem = SelectGemFromSet();
        // Shuffle, then Take, picks noOfRandomGems random cells; fewer are used if the pattern
        // yields fewer.
        foreach (var targetPosition in
            effectTargeting.GetTargetPositions(level).Shuffle()
                .Take(noOfRandomGems.GetValue(level))) {
            // The null check is inside the loop, so if a reselection returns nothing, the
            // remaining cells create nothing and get no additional effect.
            if (selectedGem != null) {
                Singleton<Boot>.Instance.GameStore.board.CreateGem(selectedGem, level, targetPosition,
                    GemCreationDirection.NoDirection);
                
                additionalTargetedEffect?.ApplyAbilityEffect(targetPosition, level);

                if (reselectGemForEveryPosition) {
                    selectedGem = SelectGemFromSet();
                }
            }
        }
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level) {
        ApplyAbilityEffect(level);
    }

    #endregion
}
