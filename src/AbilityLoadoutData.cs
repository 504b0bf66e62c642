/*
 * Holds the current ability loadout as a reactive collection so UI observers can follow adds,
 * removes and replacements.
 */
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

[CreateAssetMenu(menuName = "Ability/AbilityLoadout")]
public class AbilityLoadoutData : SerializedScriptableObject
{
    [ShowInInspector]
    private ReactiveCollection<AbilitySimulation> abilityLoadout = new ReactiveCollection<AbilitySimulation>();

    public ReactiveCollection<AbilitySimulation> AbilityLoadout => abilityLoadout;
}
