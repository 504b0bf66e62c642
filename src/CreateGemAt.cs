/*
 * Creates one gem of the configured type at the target position, at the given level and with no
 * creation direction; the gem overload uses that gem's position, and IsValidTarget accepts any
 * cell.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using static SRF.SRFIListExtensions;


[Serializable]
public class CreateGemAt : TargetedEffect {
    [SerializeField]
    private GemScriptableObject gemScript;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null) {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        Singleton<Boot>.Instance.GameStore.board.CreateGem(gemScript, level, position, GemCreationDirection.NoDirection);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) {
        ApplyAbilityEffect(gemSimulation.Position, level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level) {
    }
    
    public override bool IsValidTarget(Vector2Int position) {
        return true; 
    }
}
