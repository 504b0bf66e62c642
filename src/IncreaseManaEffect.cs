/*
 * Changes the amount of one mana type by a level-based power plus an optional bonus, times a
 * multiplier, and sends the result as a mana update. Each ability overload builds the same update
 * and differs only in the position it records; the position-effect overload takes the untargeted
 * path. The update goes first to the trigger simulation state and is dispatched to the mana state
 * only when that call returns false. The effect counts as effective only when some ability in the
 * loadout uses this mana type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Dispatcher;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class IncreaseManaEffect : NonTargetedEffect
{
    [SerializeField]
    private ProgressionValueInt effectPower = new ProgressionValueInt();

    [NotNull]
    [SerializeField]
    private ManaScriptableObject manaScriptableObject;

    [NotNull]
    public ManaScriptableObject ManaScriptableObject => manaScriptableObject;

    /// <summary>
    /// Computes the signed change, capping a negative change so the new total is not below zero.
    /// Example: mana 3, power -5, no bonus and multiplier 1 gives -5, which is capped to -3.
    /// </summary>
    private int IncreaseInMana(int level, int bonusMana, int multiplier)
    {
        var manaSimulation = Boot.Instance.GameStore.GetManaSimulation(manaScriptableObject);
        var increaseInMana = (effectPower.GetValue(level) + bonusMana) * multiplier;
        if (increaseInMana <= 0)
        {
            increaseInMana = Math.Max(-manaSimulation.Mana, increaseInMana);
        }

        return increaseInMana;
    }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        var manaSimulation = Boot.Instance.GameStore.GetManaSimulation(manaScriptableObject);
        var increaseInMana = IncreaseInMana(level, modifiers?.ManaModifier ?? 0, modifiers?.Multiplier ?? 1);
        // The update carries both the new total and the change, and missing modifier tags become
        // an empty set.
        var action = new ManaActionUpdate
        {
            Id = manaSimulation.Id,
            Mana = manaSimulation.Mana + increaseInMana,
            IncreaseInMana = increaseInMana,
            BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>()
        };

        // If the trigger simulation takes the action, the direct mana dispatch is skipped.
        if (!TriggerSimulationState.TryTriggerEffect(action))
        {
            Dispatcher.Dispatch(Boot.Instance.GameStore.manaSimulationState, action);
        }
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        var manaSimulation = Boot.Instance.GameStore.GetManaSimulation(manaScriptableObject);
        var increaseInMana = IncreaseInMana(level, modifiers?.ManaModifier ?? 0, modifiers?.Multiplier ?? 1);
        var action = new ManaActionUpdate
        {
            Id = manaSimulation.Id,
            Mana = manaSimulation.Mana + increaseInMana,
            Position = position,
            IncreaseInMana = increaseInMana,
            BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>()
        };

        if (!TriggerSimulationState.TryTriggerEffect(action))
        {
            Dispatcher.Dispatch(Boot.Instance.GameStore.manaSimulationState, action);
        }
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        var manaSimulation = Boot.Instance.GameStore.GetManaSimulation(manaScriptableObject);
        var increaseInMana = IncreaseInMana(level, modifiers?.ManaModifier ?? 0, modifiers?.Multiplier ?? 1);
        var action = new ManaActionUpdate
        {
            Id = manaSimulation.Id,
            Mana = manaSimulation.Mana + increaseInMana,
            Position = gemSimulation.Position,
            IncreaseInMana = increaseInMana,
            BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>()
        };

        if (!TriggerSimulationState.TryTriggerEffect(action))
        {
            Dispatcher.Dispatch(Boot.Instance.GameStore.manaSimulationState, action);
        }
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
        ApplyAbilityEffect(level);
    }

    public override bool IsEffective()
    {
        // Compares each ability's mana script against this mana type by reference.
        return Boot.Instance.GameStore.AbilityLoadoutData.AbilityLoadout.Any(ability => ability.ManaScript == manaScriptableObject);
    }
}
