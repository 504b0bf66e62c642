/*
 * Copies the gem at a target position onto one randomly chosen neighbouring cell. The source gem
 * is tagged as created-from, and the gem currently in the neighbouring cell as created-to, before
 * the copy is made. The new gem takes the source's gem type and the source's own level, not the
 * level argument.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using static SRF.SRFIListExtensions;

[Serializable]
public class CloneGemAt : TargetedEffect
{
    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null) {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        var gemSimulation = Singleton<Boot>.Instance.GameStore.gemSimulationState[position.x, position.y];
        
        // mark the card we're cloning
        Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.gemSimulationState, new GemActionAddTag() {
            Id = gemSimulation.Id,
            GemTag = GemTag.SlimePetCreatedFrom
        });
        
        // Board.GetSurroundingGems supplies candidate cells around the target and Random picks one
        // of them; the gem found there is tagged before CreateGemsImmediately places the copy in
        // that cell.
        var selectedPosition = Board.GetSurroundingGems(new[] {position}).Random();
        var selectedGemSimulation = Singleton<Boot>.Instance.GameStore.gemSimulationState[selectedPosition.x,
            selectedPosition.y];

        // mark the card we've cloned to
        Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.gemSimulationState, new GemActionAddTag() {
            Id = selectedGemSimulation.Id,
            GemTag = GemTag.SlimePetCreatedTo
        });
        
        Singleton<Boot>.Instance.GameStore.board.CreateGemsImmediately(gemSimulation.GemScript, gemSimulation.Level, new[] {selectedPosition});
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
