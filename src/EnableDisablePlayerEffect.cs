/*
 * Enables or disables whichever player the configured reference currently points to, by
 * dispatching an enable update to the player entity state.
 */
using System;
using JetBrains.Annotations;
using Sirenix.Serialization;
using SRF;
using UnityEngine;

[Serializable]
public class EnableDisablePlayerEffect : NonTargetedEffect
{
    [SerializeField] bool enabled; 
    [SerializeField] [NotNull] PlayerReference playerReference;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        PlayerEntity player = playerReference.Reference.Value;
        // An empty reference skips the dispatch; otherwise it is sent whether or not the player
        // already has that state.
        if (player != null)
        {
           
            Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState,
                new PlayerActionUpdateEnable() {Id = player.PlayerId, IsEnabled = enabled});
        }
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        // The position and gem arguments are ignored.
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
