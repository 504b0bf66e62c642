/*
 * Lists the owned pets of one mana type in a scrolling grid inside a popup, highlights the
 * equipped pet and shows its details, and pads the grid with empty slots. Show rebuilds everything
 * from pooled entries after despawning the previous ones. Clicking an entry equips that pet and
 * calls Show again for the mana of the entry remembered as nextPet. Hide raises the game events
 * that restore the screen stored by SetPreviousState, then returns the entries to the pool and
 * closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PetCollectionUI : MonoBehaviour
{
    [NotNull] [SerializeField] private Transform grid = null;
    [NotNull] [SerializeField] private ScrollRect scrollRect = null;
    [NotNull] [SerializeField] private Transform petEntryPrefab = null;
    [NotNull] [SerializeField] private Transform petEntryEmptyPrefab = null;
    [NotNull] [SerializeField] private PetCollection petCollection = null;
    [NotNull] [SerializeField] private PetInfoUI petInfoUi = null;
    [NotNull] [SerializeField] private UIPopup popup = null;
    
    [Header("Game Events")]
    [NotNull] [SerializeField] private GameEvent gameEventReturnToWorld = null;
    [NotNull] [SerializeField] private GameEvent gameEventUiPlayerZoomOut = null;
    [NotNull] [SerializeField] private GameEvent gameEventUiShowPetSetupInfo = null;
    [NotNull] [SerializeField] private GameEvent gameEventUiShowPetSetupPreBattle = null;
    [NotNull] [SerializeField] private GameEvent gameEventUiShowPetSetupBattleVictory = null;
    [NotNull] [SerializeField] private GameEvent gameEventUiShowPetSetupBattleDefeat = null;
    [NotNull] [SerializeField] private GameEvent gameEventUiShowIndicators = null;
    [NotNull] [SerializeField] private GameEvent gameEventUiShowPanelBot = null;
    
    [System.Serializable]
    public enum PreviousState
    {
        WorldCapture,
        UiInfo,
        PreBattle,
        BattleVictory,
        BattleDefeat,
    }
    /// <summary>
    /// Selects which events Hide raises; it is set from outside through SetPreviousState.
    /// </summary>
    private PreviousState previousState;
    
    /// <summary>
    /// Takes a raw int so it can be bound from inspector events. The cast does not check the range,
    /// and a value outside the enum makes Hide log an error and throw.
    /// </summary>
    [InfoBox("PreviousState enum : \n WorldCapture = 0 \n UiInfo = 1 \n PreBattle = 2 \n Battle Victory = 3 \n Battle Defeat = 4")]
    public void SetPreviousState(int previousStateCode)
    {
        previousState = (PreviousState) previousStateCode;
    }


    /// <summary>
    /// Pet entries and empty entries spawned by the current Show, kept so Cleanup can return them
    /// to the pool.
    /// </summary>
    private readonly List<PetEntryUI> petEntries = new List<PetEntryUI>();
    private readonly List<Transform> emptyEntries = new List<Transform>();
    /// <summary>
    /// Neighbour of the equipped pet, picked by Show. OnRelease clicks it, and OnClick reads its
    /// mana to rebuild the list.
    /// </summary>
    private PetEntryUI nextPet = null;

    public void Show(ManaScriptableObject mana)
    {
        Cleanup();
        
        // Sorts by highest level first and breaks ties by higher power. For example, pets at
        // levels 5, 5 and 3, with powers 80 and 120 on the level-5 pets, are listed as the 120
        // pet, the 80 pet, then the level-3 pet.
        var list = petCollection.Pets
                                .Where(pet => pet.PlayerObject.abilityLoadout.Mana == mana)
                                .OrderByDescending(pet => pet.Level)
                                .ThenByDescending(pet => pet.CalculatePower())
                                .ToList();

        var selectedIndex = -1;
        for (var index = 0; index < list.Count; index++)
        {
            var entry = list[index];
            PetEntryUI petEntryUi = PoolManager.Spawn(petEntryPrefab, Vector3.zero, Quaternion.identity, grid).GetComponent<PetEntryUI>();
            var transform = petEntryUi.transform;
            // Pooled objects may come back with the scale and position of an earlier use, so both
            // are reset under the grid.
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
            petEntryUi.Init(entry);
            petEntryUi.SetOnClickAction(OnClick);

            if(petCollection.IsEquipped(entry))
            {
                petEntryUi.ToggleSelected(true);
                petInfoUi.Init(entry);
                // Picks the entry after the equipped one, or the one before if the equipped entry
                // is last, or itself if it is the only entry. With three pets and the equipped one
                // at index 2, nextPet becomes index 1. If several pets are equipped, the last one
                // in the list decides.
                if(index != list.Count - 1)
                {
                    selectedIndex = index + 1;
                }
                else if(index != 0)
                {
                    selectedIndex = index - 1;
                }
                else
                {
                    selectedIndex = index;
                }
            }
            else
            {
                petEntryUi.ToggleSelected(false);
            }
            petEntries.Add(petEntryUi);
        }

        // Empty slots fill the gap between the total pet count across all mana types and MaxPet.
        // Their number therefore does not depend on how many pets this filtered list holds.
        for (var i = petCollection.Pets.Count; i < petCollection.MaxPet; i++)
        {
            Transform emptyEntry = PoolManager.Spawn(petEntryEmptyPrefab, Vector3.zero, Quaternion.identity, grid);
            emptyEntry.localScale = Vector3.one;
            emptyEntry.localPosition = Vector3.zero;
            emptyEntries.Add(emptyEntry);
        }

        // A normalized vertical position of 1 scrolls the grid to its top.
        scrollRect.verticalNormalizedPosition = 1f;
        
        // Requires an equipped pet in the list; otherwise selectedIndex is still -1 and the
        // indexer throws before the popup shows.
        nextPet = petEntries[selectedIndex];
        popup.Show();
    }

    private void Cleanup()
    {
        petInfoUi.Hide();
        
        // Kill despawns each entry; empty slots are plain transforms and go straight back to the
        // pool.
        foreach (var petEntry in petEntries)
        {
            petEntry.Kill();
        }
        petEntries.Clear();
        
        foreach (var petEntry in emptyEntries)
        {
            PoolManager.Despawn(petEntry);
        }
        emptyEntries.Clear();
    }

    public void Hide()
    {
        // Each previous state maps to the events that restore that screen. Only the world case
        // raises several events.
        switch (previousState)
        {
            case PreviousState.WorldCapture:
                gameEventReturnToWorld.Raise();
                gameEventUiPlayerZoomOut.Raise();
                gameEventUiShowIndicators.Raise();
                gameEventUiShowPanelBot.Raise();
                break;
            case PreviousState.UiInfo:
                gameEventUiShowPetSetupInfo.Raise();
                break;
            case PreviousState.PreBattle:
                gameEventUiShowPetSetupPreBattle.Raise();
                break;
            case PreviousState.BattleVictory:
                gameEventUiShowPetSetupBattleVictory.Raise();
                break;
            case PreviousState.BattleDefeat:
                gameEventUiShowPetSetupBattleDefeat.Raise();
                break;
            default:
                Debug.LogError("This should not be reached");
                throw new ArgumentOutOfRangeException();
        }

        Cleanup();
        popup.Hide();
    }

    private void OnClick(PetEntryUI selectedPetEntryUI)
    {
        if(selectedPetEntryUI == null)
        {
            Debug.Log("selectedPet null");
            return;
        }
        var selectedPet = selectedPetEntryUI.Reference;
        petInfoUi.Init(selectedPet);
        
        // Equips the clicked pet, then rebuilds the list for the mana of nextPet, the neighbour
        // captured by the previous Show. The rebuild also moves the highlight and picks a new
        // nextPet.
        petCollection.OnEquip(selectedPet);
        Show(nextPet.Reference.AbilityLoadout.ManaScript);
    }

    /// <summary>
    /// Simulates a click on nextPet. That clears its new-pet notification and then runs OnClick,
    /// which equips that neighbour.
    /// </summary>
    public void OnRelease()
    {
        nextPet.OnClick();
    }
}
