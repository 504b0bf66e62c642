/*
 * Creates one randomly picked gem type from a configured set at several random cells of a
 * targeting pattern centred on a given position. SelectGemFromSet draws the type once per
 * application, optionally only from set members not already on the board. The pick is stored in
 * selectedGem, which GetAllEffects and HasSpecialGemHealth then report on. The level-only overload
 * does nothing; the gem overload uses that gem's position.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using static SRF.SRFIListExtensions;

[System.Serializable]
public class CreateGemSetAtEffect : TargetedEffect {
    /// <summary>
    /// Reports on the most recent pick; before any application, selectedGem is null and an empty
    /// list is returned.
    /// </summary>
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

    private GemScriptableObject selectedGem;

    private GemScriptableObject SelectGemFromSet() {
        var validGems = new List<GemScriptableObject>();
        if (createOnlyIfNoExist) {
            foreach (GemScriptableObject gem in gemSet) {
                if (!Board.HasGemOnBoard(gem)) {
                    validGems.Add(gem);
                }
            }
        } else {
            validGems.AddRange(gemSet);
        }
        // When createOnlyIfNoExist filters out every set member, the list passed to
        // RandomOrDefault is empty.
        return validGems.RandomOrDefault();
    }

    #region BaseTargetEffectAbilityImplementation

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null) {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        selectedGem = SelectGemFromSet();
        if (selectedGem != null) {
            // Shuffling before Take gives a random subset: with 8 target cells and noOfRandomGems
            // 3, three random cells receive the same gem type.
            foreach (var targetPosition in
                effectTargeting.GetTargetPositions(position, level).Shuffle()
                    .Take(noOfRandomGems.GetValue(level))) {
                Singleton<Boot>.Instance.GameStore.board.CreateGem(selectedGem, level, targetPosition,
                    GemCreationDirection.NoDirection);
            }
        }
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(gemSimulation.Position, level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level) {
    }
    
    public override bool IsValidTarget(Vector2Int position) {
        return true; 
    }

    #endregion
}
