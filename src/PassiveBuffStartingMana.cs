/*
 * Sets a mana type's amount to a percentage of the cost of the first loadout ability that uses
 * that mana type. If no ability in the loadout uses it, nothing is dispatched. Every overload
 * routes to the level-only path.
 */
using System;
using System.Linq;
using Common.Dispatcher;
using UnityEngine;

[Serializable]
public class PassiveBuffStartingMana : NonTargetedEffect
{
    [SerializeField]
    private ProgressionValueFloat buffPercentage = new ProgressionValueFloat();

    [SerializeField]
    private ManaScriptableObject manaScriptableObject;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        var abilitySimulation = Boot.Instance.GameStore.AbilityLoadoutData.AbilityLoadout.FirstOrDefault(ability => ability.ManaScript == manaScriptableObject);
        if (abilitySimulation != null)
        {
            // Example: 25 percent of a cost of 10 gives 2.5, which Unity rounds to the even value,
            // 2.
            var incrementInMana = Mathf.RoundToInt((buffPercentage.GetValue(level) / 100f) * abilitySimulation.Cost);
            var manaSimulation = Boot.Instance.GameStore.GetManaSimulation(manaScriptableObject);
            // The update sets the amount outright instead of adding to the current mana, and it
            // carries no change value or tags.
            Dispatcher.Dispatch(Boot.Instance.GameStore.manaSimulationState, new ManaActionUpdate
            {
                Id = manaSimulation.Id,
                Mana = incrementInMana
            });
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

    public override float? GetEffectDescriptionValue(int level)
    {
        return buffPercentage.GetValue(level);
    }
}
