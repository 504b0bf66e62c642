/*
 * Spawns up to three pet characters from three pet references into one of three root sets: world,
 * pet management or battle. Each spawned visual is recorded in a list so it can be killed later.
 * The world and management paths kill every pet and respawn them at their roots. The battle path
 * reuses any listed pet whose name matches the prefab and only retargets it. The callbacks restore
 * visibility, snap pets to their roots and, in selection mode, show only the pets whose loadout
 * mana matches. Disabling the component kills all pets.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

public class CharacterPetVisual : MonoBehaviour
{
    [NotNull] [SerializeField] private List<ManaScriptableObject> manaPetSequence = new List<ManaScriptableObject>();

    [NotNull] [SerializeField] private Transform pet1Root;
    [NotNull] [SerializeField] private Transform pet2Root;
    [NotNull] [SerializeField] private Transform pet3Root;

    [NotNull] [SerializeField] private Transform battlePet1Root;
    [NotNull] [SerializeField] private Transform battlePet2Root;
    [NotNull] [SerializeField] private Transform battlePet3Root;

    [NotNull] [SerializeField] private Transform managementPet1Root;
    [NotNull] [SerializeField] private Transform managementPet2Root;
    [NotNull] [SerializeField] private Transform managementPet3Root;


    [NotNull] [SerializeField] private PlayerReference pet1Ref;
    [NotNull] [SerializeField] private PlayerReference pet2Ref;
    [NotNull] [SerializeField] private PlayerReference pet3Ref;
    [NotNull] [SerializeField] private CharacterRuntimeDictionary characterRuntimeDictionary;

    [NotNull] [SerializeField] private PetCollection petCollection;

    [NotNull] [SerializeField] private Transform heroRoot;
    [NotNull] [SerializeField] private Transform petHighlightedRoot;

    [NotNull] [SerializeField] private CharacterVisual characterVisual;

    [NotNull] [SerializeField] private Transform petLookAtTarget;

    /// <summary>
    /// Holds the visuals created by SpawnPet, in spawn order. DespawnPets kills each entry and then
    /// empties the list.
    /// </summary>
    private readonly List<CharacterVisual> pets = new List<CharacterVisual>();
    public Transform Pet1Root => pet1Root;
    public Transform Pet2Root => pet2Root;
    public Transform Pet3Root => pet3Root;

    public Transform BattlePet1Root => battlePet1Root;

    public Transform BattlePet2Root => battlePet2Root;

    public Transform BattlePet3Root => battlePet3Root;

    public Transform PetLookAtTarget
    {
        get => petLookAtTarget;
        set => petLookAtTarget = value;
    }

    private void OnDisable()
    {
        DespawnPets();
    }

    /// <summary>
    /// The world layout is the only one spawned with its last argument set to true.
    /// </summary>
    public void SpawnPetsInWorld()
    {
        managementPet1Root.gameObject.SetActive(false);
        managementPet2Root.gameObject.SetActive(false);
        managementPet3Root.gameObject.SetActive(false);

        DespawnPets();

        SpawnPet(pet1Root, pet1Ref, false, true);
        SpawnPet(pet2Root, pet2Ref, false, true);
        SpawnPet(pet3Root, pet3Ref, false, true);
    }

    /// <summary>
    /// The management roots are switched on here and switched off again by the world and battle
    /// paths and by ResetVisuals.
    /// </summary>
    public void SpawnPetsInPetManagement()
    {
        managementPet1Root.gameObject.SetActive(true);
        managementPet2Root.gameObject.SetActive(true);
        managementPet3Root.gameObject.SetActive(true);

        DespawnPets();

        SpawnPet(managementPet1Root, pet1Ref, false, false);
        SpawnPet(managementPet2Root, pet2Ref, false, false);
        SpawnPet(managementPet3Root, pet3Ref, false, false);
    }

    /// <summary>
    /// There is no despawn here, so pets already in the list are moved to the battle roots rather
    /// than recreated.
    /// </summary>
    public void SpawnPetsInBattle()
    {
        managementPet1Root.gameObject.SetActive(false);
        managementPet2Root.gameObject.SetActive(false);
        managementPet3Root.gameObject.SetActive(false);

        SpawnIfNotSpawned(battlePet1Root, pet1Ref, true, false);
        SpawnIfNotSpawned(battlePet2Root, pet2Ref, true, false);
        SpawnIfNotSpawned(battlePet3Root, pet3Ref, true, false);
    }

    private void SpawnIfNotSpawned(Transform root, PlayerReference petRef, bool inBattle, bool enableNavAgent)
    {
        if (petRef.Reference.Value != null)
        {
            // An existing visual is found by matching its GameObject name to the prefab's name. If
            // nothing matches, a new pet is spawned at the root.
            CharacterVisual visual = pets.FirstOrDefault(x =>
                x.name == petRef.Reference.Value.CharacterPrefab.name);

            if (!visual)
            {
                var petVisual = SpawnPet(root, petRef, inBattle, enableNavAgent);
                // The null-conditional is needed because SpawnPet returns null for a missing root
                // or a blank PlayerId.
                petVisual?.SetBattleOrientation(BattleOrientation.FacingRight);
                petVisual?.SetFollowTarget(root, inBattle);
            }
            else
            {
                visual.SetBattleOrientation(BattleOrientation.FacingRight);
                visual.SetFollowTarget(root, inBattle);
            }
        }
    }

    private CharacterVisual SpawnPet(Transform root, PlayerReference petRef, bool inBattle, bool enableNavAgent)
    {
        if (null == petRef.Reference.Value)
        {
            return null;
        }

        return SpawnPet(root, petRef.Reference.Value, inBattle, enableNavAgent);
    }

    private CharacterVisual SpawnPet(Transform root, PlayerEntity petEntity, bool inBattle, bool enableNavAgent)
    {
        // Spawning needs a live root (Unity's bool check on the transform), a non-null entity and
        // a non-blank PlayerId. If any of these fails, nothing is spawned or listed and null is
        // returned.
        if (root
            && petEntity != null
            && !string.IsNullOrWhiteSpace(petEntity.PlayerId))
        {
            var visual = SpawnManager.SpawnCharacter(
                petEntity.CharacterPrefab.transform,
                root.position,
                root.rotation,
                petEntity.PlayerId,
                CharacterType.Pet,
                false,
                null
            );

            pets.Add(visual);

            // The follow target is the same root the pet spawned at, so MoveToFollowTarget in the
            // callbacks keeps it there.
            visual.SetFollowTarget(root, inBattle);

            return visual;
        }

        return null;
    }

    private void DespawnPet(string petId)
    {
        // This looks the pet up by id in the shared runtime dictionary rather than in the local
        // list, so the list is left unchanged.
        var pet = characterRuntimeDictionary.Get(petId);
        if (pet != null)
        {
            pet.Kill();
        }
    }

    public void DespawnPets()
    {
        foreach (var petVisual in pets)
        {
            petVisual?.Kill();
        }

        // The list is cleared after the kills, so a second call finds nothing to do.
        pets.Clear();
    }


    //Callbacks
    public void OnUi()
    {
        // Visibility is restored before respawning, so any pets hidden by a selection view become
        // visible again.
        ResetVisuals();

        characterVisual.FaceCamera();

        SpawnPetsInWorld();
        foreach (var petVisual in pets)
        {
            petVisual?.MoveToFollowTarget();
            petVisual?.FaceCamera();
        }
    }

    public void OnPetManagement()
    {
        ResetVisuals();

        characterVisual.FaceCamera();

        SpawnPetsInPetManagement();
        foreach (var petVisual in pets)
        {
            petVisual?.MoveToFollowTarget();
        }
    }

    /// <summary>
    /// Unlike OnPetManagement, this skips ResetVisuals and hides the hero. After respawning, each
    /// pet stays visible only if its loadout mana equals the given asset. For example, with mana A,
    /// only pets whose abilityLoadout.Mana is A remain shown.
    /// </summary>
    public void OnPetSelectionManagement(ManaScriptableObject mana)
    {
        characterVisual.FaceCamera();
        characterVisual.ToggleRootVisible(false);

        SpawnPetsInPetManagement();

        for (int i = 0; i < pets.Count; ++i)
        {
            var petVisual = pets[i];

            if (petVisual != null)
            {
                petVisual.MoveToFollowTarget();

                petVisual.ToggleRootVisible(petVisual.PlayerEntityVisual.PlayerObject.abilityLoadout.Mana == mana);
            }
        }


    }

    /// <summary>
    /// Undoes the hiding done by the selection view and switches the management roots off. It does
    /// not despawn any pets.
    /// </summary>
    public void ResetVisuals()
    {
        characterVisual.ToggleRootVisible(true);

        foreach (var petVisual in pets)
        {
            petVisual?.ToggleRootVisible(true);
        }

        managementPet1Root.gameObject.SetActive(false);
        managementPet2Root.gameObject.SetActive(false);
        managementPet3Root.gameObject.SetActive(false);
    }
}
