/*
 * Keeps a fixed set of Ability slots in step with the shared loadout collection, matching each
 * entry to the slot whose manaColor equals its ManaScript. Slot i above 0 has a placeholder at
 * abilitiesDummy[i - 1] that is shown exactly while that slot is hidden; slot 0 has none. OnEnable
 * rebuilds all slots from the current loadout, then subscribes to replace, add and remove events,
 * which OnDisable drops.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AbilityBarUI : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private AbilityLoadoutData abilityLoadoutData;
    [NotNull]
    [SerializeField]
    private List<Ability> abilities;
    [NotNull]
    [SerializeField]
    private List<GameObject> abilitiesDummy;

    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
    void OnEnable()
    {
        // Refreshing before subscribing catches up on loadout changes made while disabled.
        RefreshLoadout();
        compositeDisposable.Clear();
        abilityLoadoutData.AbilityLoadout.ObserveReplace()
            .Subscribe(evt =>
            {
                // Remove runs before add, so a replacement that maps to the same slot leaves that
                // slot shown.
                OnLoadoutRemove(evt.Index, evt.OldValue);
                OnLoadoutAdd(evt.Index, evt.NewValue);
            }).AddTo(compositeDisposable);
        
        abilityLoadoutData.AbilityLoadout.ObserveAdd()
            .Subscribe(evt =>
            {
              OnLoadoutAdd(evt.Index,evt.Value);
            }).AddTo(compositeDisposable);
        
        abilityLoadoutData.AbilityLoadout.ObserveRemove()
            .Subscribe(evt =>
            {
                OnLoadoutRemove(evt.Index,evt.Value);
            }).AddTo(compositeDisposable);
    }

    void OnDisable()
    {
        compositeDisposable.Clear();
    }

    /// <summary>
    /// Add, remove and replace events map by mana onto slot index, as RefreshLoadout does. A
    /// replace removes the old entry and adds the new one. Null entries and manas without a slot
    /// are ignored.
    /// </summary>
    void OnLoadoutAdd(int index, AbilitySimulation abilitySimulation)
    {
        if (abilitySimulation == null)
        {
            return;
        }

        index = SlotIndexFor(abilitySimulation);
        if (index < 0)
        {
            return;
        }
        var ability = abilities[index];

        ability.SetAbility(abilitySimulation);
        ability.gameObject.SetActive(true);
        if (index > 0)
        {
            abilitiesDummy[index - 1].SetActive(false);
        }
    }

    private int SlotIndexFor(AbilitySimulation abilitySimulation)
    {
        // object.Equals tolerates a null manaColor; no match gives -1.
        return abilities.FindIndex(a => object.Equals(a.manaColor, abilitySimulation.ManaScript));
    }

    void OnLoadoutRemove(int index, AbilitySimulation abilitySimulation)
    {
        if (abilitySimulation == null)
        {
            return;
        }
        index = SlotIndexFor(abilitySimulation);
        if (index < 0)
        {
            return;
        }
        abilities[index].gameObject.SetActive(false);
        if (index > 0)
        {
            abilitiesDummy[index - 1].SetActive(true);
        }
    }

    void RefreshLoadout()
    {
        // Two loadout entries with the same ManaScript make ToDictionary throw.
        var abilityDict = abilityLoadoutData.AbilityLoadout.ToDictionary(e=>e.ManaScript,e=>e);
        // With three slots and only slot 2's mana loaded: slots 0 and 1 hide, abilitiesDummy[0]
        // shows for slot 1, slot 2 shows and abilitiesDummy[1] hides.
        for (int i = 0; i < abilities.Count; i++)
        {
            var ability = abilities[i];
            if (abilityDict.TryGetValue(ability.manaColor,out var simulation))
            {
                ability.SetAbility(simulation);
                ability.gameObject.SetActive(true);
                if (i > 0)
                {
                    abilitiesDummy[i - 1].SetActive(false);    
                }
            }
            else
            {
                if (i > 0)
                {
                    abilitiesDummy[i - 1].SetActive(true);
                }
                ability.gameObject.SetActive(false);
            }
        }
    }
}
