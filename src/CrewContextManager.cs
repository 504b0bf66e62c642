/*
 * Keeps a pooled context icon for each spawned pet that is not equipped, stored in the shared
 * crewContexts dictionary under the character id, and kills and removes it on despawn. A capture,
 * started either by the icon's callback or by EngageCharacter, runs OnCapture, which raises the
 * max-pet error or raises the move-to-capture event. ShowFtuePromptForSpawnPoint searches those
 * same entries to show a prompt on the icon belonging to a given spawn point.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

public class CrewContextManager : MonoBehaviour {
    /// <summary>
    /// Referenced by name from the ValueDropdown attributes below, so the inspector offers the
    /// known localization IDs.
    /// </summary>
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [ShowInInspector] [ReadOnly] public string EnemyHighLevelHeader => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedEnemyHighLevelHeaderID);

    [ShowInInspector] [ReadOnly] public string EnemyHighLevelDescription => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedEnemyHighLevelDescriptionID);

    [NotNull] [SerializeField] private Transform contextIconPrefabPet = null;
    [NotNull] [SerializeField] private CharacterRuntimeDictionary characters = null;
    [NotNull] [SerializeField] private GameEventString gameEventMovePlayerToCapturePet = null;
    [NotNull] [SerializeField] private PetCollection petCollection = null;
    [NotNull] [SerializeField] private CrewContextRuntimeDictionary crewContexts = null;
    [NotNull] [SerializeField] private GameEventErrorMessage gameEventErrorMessage = null;
    [SerializeField] private ErrorMessage maxPetErrorMessage;


    [ValueDropdown("LocalizationValues")] [LocalizationRequired] public string LocalizedEnemyHighLevelHeaderID;

    [ValueDropdown("LocalizationValues")] [LocalizationRequired] public string LocalizedEnemyHighLevelDescriptionID;

    public void OnCharacterSpawned(string characterId) {
        CharacterVisual character = characters.Get(characterId);
        if (!character) return;
        if (character.CharacterType == CharacterType.Pet) {
            // A pet with no entry in PlayerEntities gets no icon.
            if (!PlayerEntityState.PlayerEntities.TryGetValue(characterId, out PlayerEntity playerEntity)) {
                return;
            }

            // Equipped pets get no icon, so only unequipped ones can be captured from here.
            if (petCollection.IsEquipped(playerEntity)) return;
            Transform prefab = contextIconPrefabPet;
            CrewContextIcon crewContextIcon = PoolManager.Spawn(prefab, Vector3.zero, Quaternion.identity, transform).GetComponent<CrewContextIcon>();
            // Registered under the character id before SetContext; OnCharacterDespawned and
            // ShowFtuePromptForSpawnPoint both find the icon through this entry.
            crewContexts.Add(characterId, crewContextIcon);
            crewContextIcon.SetContext(characterId, OnCapture);
        }
    }


    public void OnCharacterDespawned(string characterId) {
        // The null-conditional covers ids that never got an icon, such as non-pet characters, and
        // Remove runs either way.
        crewContexts.Get(characterId)?.Kill();
        crewContexts.Remove(characterId);
    }

    public void EngageCharacter(string characterId) {
        CharacterVisual character = characters.Get(characterId);
        if (character == null) return;
        if (character.CharacterType == CharacterType.Pet && !character.IsFollowing) OnCapture(character);
    }

    private void OnCapture(CharacterVisual character) {
        // The spawn point is notified before the max-pet check, so its click runs even when the
        // capture is refused.
        character.GetComponentInParent<SpawnPoint>()?.OnClick();
        if (petCollection.HasMaxPet) {
            gameEventErrorMessage.Raise(maxPetErrorMessage);
            return;
        }

        gameEventMovePlayerToCapturePet.Raise(character.InstanceId);
    }

    public void ShowFtuePromptForSpawnPoint(string spawnPointId) {
        // Takes the first entry whose character sits under a SpawnPoint with the given Guid and
        // still has an icon registered under its InstanceId; entries without a visual or spawn
        // point are skipped.
        CrewContextIcon crewContextIcon = crewContexts
                                         .Where(pair => {
                                              CharacterVisual characterVisual = characters.Get(pair.Key);
                                              if (characterVisual == null) return false;
                                              SpawnPoint spawnPoint = characterVisual.GetComponentInParent<SpawnPoint>();
                                              if (spawnPoint == null) return false;
                                              return spawnPoint.Guid == spawnPointId && crewContexts.Get(characterVisual.InstanceId) != null;
                                          })
                                         .Select(pair => pair.Value)
                                         .FirstOrDefault();

        // With no match, for example when the pet is equipped or already despawned, nothing is
        // shown.
        if (crewContextIcon != null) {
            crewContextIcon.GetComponent<FtueButton>().ShowPrompt();
        }
    }
}
