/*
 * Keeps a virtual camera following the player's character. A verify call looks up the character by
 * player id and follows its transform. When that character despawns, the camera is handed to a
 * placeholder left at the character's last position.
 */
using Cinemachine;

using JetBrains.Annotations;

using UnityEngine;

public class CharacterFollowCamera : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private CharacterRuntimeDictionary characters;

    [NotNull]
    [SerializeField]
    private PlayerReference characterRef;

    [NotNull]
    [SerializeField]
    private Transform followTarget;

    private CinemachineVirtualCamera vmCamera;

    private void Awake()
    {
        vmCamera = GetComponent<CinemachineVirtualCamera>();
    }

    public void OnVerifyCharacterPosition()
    {
        // When no character visual is registered for the id, this returns before FocusOn, so the
        // current follow target stays as it is.
        var character = characters.Get(characterRef.Reference.Value.PlayerId);
        if (null == character)
        {
            return;
        }

        FocusOn(character.transform);
    }

    private void FocusOn(Transform targetTransform)
    {
        StopFocusOn();
        if (null == targetTransform)
        {
            return;
        }

        vmCamera.Follow = targetTransform;
    }

    public void OnCharacterDespawned(string characterId)
    {
        // Only the referenced player's despawn matters. Other ids are ignored, and a null
        // reference value skips the check.
        if (characterRef.Reference.Value != null && characterRef.Reference.Value.PlayerId == characterId)
        {
            StopFocusOn();
        }
    }

    private void StopFocusOn()
    {
        if (vmCamera.Follow != null)
        {
            // Copying the position before the swap keeps the followed point where the character
            // last was.
            followTarget.position = vmCamera.Follow.position;
            vmCamera.Follow = followTarget;
        }
    }
}
