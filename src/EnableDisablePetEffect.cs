/*
 * Enables or disables one pet, chosen either by its mana type through the pet collection or at
 * random among the pets that are currently enabled. The random path is taken when isRandom is set
 * or no mana is assigned. An update is dispatched only when a pet was found and its current state
 * differs from the target, so repeating the effect changes nothing further.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using SRF;
using UnityEngine;

[Serializable]
public class EnableDisablePetEffect : NonTargetedEffect
{
    [SerializeField] bool enabled;
    [HideIf("RandomSet")] [SerializeField] ManaScriptableObject petMana;
    [SerializeField] bool isRandom = false;
    [NotNull] [SerializeField] PetCollection petCollection;

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        PlayerEntity petToChange;

        if (isRandom || petMana == null)
        {
            
            petToChange = SelectEnabledPet();
        }
        else
        {
            
            petToChange = petCollection.GetPetForMana(petMana);
        }

        if (petToChange != null && petToChange.IsEnabled != enabled)
        {
           
            Dispatcher.Dispatch(Boot.Instance.GameStore.playerEntityState,
                new PlayerActionUpdateEnable {Id = petToChange.PlayerId, IsEnabled = enabled});
        }
    }

    /// <summary>
    /// Checks the three pet slots in order, keeps each one that holds a pet and is enabled, then
    /// picks one of them; the caller checks the result for null before use.
    /// </summary>
    private static PlayerEntity SelectEnabledPet()
    {
        List<PlayerEntity> availablePets = new List<PlayerEntity>();

        if (Boot.Instance.GameStore.Pet1.Reference.Value != null && Boot.Instance.GameStore.Pet1.Reference.Value.IsEnabled)
        {
            availablePets.Add(Boot.Instance.GameStore.Pet1.Reference.Value);
        }
        if (Boot.Instance.GameStore.Pet2.Reference.Value != null && Boot.Instance.GameStore.Pet2.Reference.Value.IsEnabled)
        {
            availablePets.Add(Boot.Instance.GameStore.Pet2.Reference.Value);
        }
        
        if (Boot.Instance.GameStore.Pet3.Reference.Value != null && Boot.Instance.GameStore.Pet3.Reference.Value.IsEnabled)
        {
            availablePets.Add(Boot.Instance.GameStore.Pet3.Reference.Value);
        }

        return availablePets.RandomOrDefault();
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        // The position and gem arguments are ignored, and ApplyPositionEffect does nothing.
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
