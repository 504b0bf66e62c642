/*
 * Creates and removes nameplates as characters spawn and despawn. Characters are looked up by
 * instance id and nameplates by the character's transform, both in shared dictionaries. Nameplates
 * are pooled and parented under this manager, and each one registers and unregisters itself.
 */
using JetBrains.Annotations;
using UnityEngine;

public class NameplateUIManager : MonoBehaviour
{
    [NotNull, SerializeField] private CharacterRuntimeDictionary characters = default;
    [NotNull, SerializeField] private NameplateRuntimeDictionary nameplates = default;
    
    [NotNull, SerializeField] private Transform UINameplatePlayerPoolTemplate = default;
    [NotNull, SerializeField] private Transform UINameplateNPCPoolTemplate = default;
    [NotNull, SerializeField] private Transform UINameplatePetPoolTemplate = default;

    public void OnCharacterDespawned(string characterInstanceId)
    {
        // A despawn for an unknown id, or for a character without a nameplate, does nothing.
        var characterVisual = characters.Get(characterInstanceId);
        if (null == characterVisual) 
        {
            return;
        }
        var characterTransform = characterVisual.transform;

        var nameplate = nameplates.Get(characterTransform);
        nameplate?.Kill();
    }

    public void OnCharacterSpawned(string characterInstanceId)
    {
        var characterVisual = characters.Get(characterInstanceId);
        if (null == characterVisual)
        {
            return;
        }
        // Characters that opt out of a nameplate get none.
        if(!characterVisual.DisplayNameplate)
        {
            return;
        }

        var characterTransform = characterVisual.transform;
        // Skips a character that already has a nameplate, so repeated spawn events do not make
        // duplicates.
        if (nameplates.Exists(characterTransform))
        {
            return;
        }

        NameplateUI nameplate = null;

        // Only players and pets get a nameplate; for any other type nameplate stays null and
        // nothing is spawned.
        if (characterVisual.CharacterType == CharacterType.Player)
        {
            nameplate = SpawnNameplate(UINameplatePlayerPoolTemplate);
        }
        else if (characterVisual.CharacterType == CharacterType.Pet)
        {
            nameplate = SpawnNameplate(UINameplatePetPoolTemplate);
        }
        nameplate?.Init(characterTransform, characterVisual.InstanceId);
    }

    private NameplateUI SpawnNameplate(Transform nameplateTemplate)
    {
        var spawnedObject = PoolManager.Spawn(nameplateTemplate, Vector3.zero, Quaternion.identity, transform);
        // Scale is reset to one after parenting under this manager.
        spawnedObject.localScale = Vector3.one;
        return spawnedObject.GetComponent<NameplateUI>();
    }

    public void Kill()
    {
        foreach(var character in characters)
        {
            // Skips entries whose character object is null or destroyed.
            if (character.Value)
            {
                var characterTransform = character.Value.transform;
                var nameplate = nameplates.Get(characterTransform);
                nameplate?.Kill();
            }
        }
    }
}
