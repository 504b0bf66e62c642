/*
 * Gives a gem a turn countdown. Each time the effect is applied to the gem, the countdown steps
 * down; on reaching zero it fires a list of nested effects and restarts. Initialize seeds the
 * countdown from turnCountdown, and every change goes through a GemActionUpdateCountdown dispatch.
 * Position-based calls look up the gem at that cell and do nothing on an empty cell.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using static SRF.SRFIListExtensions;

[Serializable]
public class CountdownEffect : TargetedEffect {
    [SerializeField]
    [Required]
    private ProgressionValueInt turnCountdown = new ProgressionValueInt();
    
    [NotNull]
    [SerializeField]
    private List<BaseEffectScriptable> countdownEffects = new List<BaseEffectScriptable>();
    
    public override void Initialize(IGemSimulation gemSimulation, int level) {
        SetCountDown(gemSimulation, turnCountdown.GetValue(level));
    }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null) {
        IGemSimulation gemSimulation = Singleton<Boot>.Instance.GameStore.gemSimulationState[position.x, position.y];
        if (gemSimulation != null) {
            ApplyAbilityEffect(gemSimulation, level);
        }
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null) {
        UpdateCountdown(gemSimulation, level);
    }

    private void UpdateCountdown(IGemSimulation gemSimulation, int level) {
        if (gemSimulation.CountDown > 0) {
            SetCountDown(gemSimulation, gemSimulation.CountDown - 1);
        }
        // This is checked separately from the decrement, so a countdown already at zero fires on
        // this call; with a turnCountdown of 0, the effects fire on every application.
        if (gemSimulation.CountDown == 0) {
            // Trigger the relevant effect
            foreach (BaseEffectScriptable abilityScript in countdownEffects) {
                // Nested effects that need a target receive this gem; the rest run with the level
                // alone.
                if (abilityScript.RequiresTarget()) {
                    abilityScript.ApplyAbilityEffect(gemSimulation, level);
                }
                else {
                    abilityScript.ApplyAbilityEffect(level);
                }
            }
            // Restarts the cycle at the level's turnCountdown value, for example 3 again after
            // firing.
            SetCountDown(gemSimulation, turnCountdown.GetValue(level));
        }
    }

    public override void ApplyPositionEffect(Vector2Int position, int level) {
    }
    
    public override bool IsValidTarget(Vector2Int position) {
        return true; 
    }

    private  void SetCountDown(IGemSimulation gemSimulation, int countdown) {
        Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.gemSimulationState, new GemActionUpdateCountdown() {
            Id = gemSimulation.Id,
            Countdown = countdown
        });
    }
}
