/*
 * Aims a battle camera in steps run by a coroutine. It first points the virtual camera at the
 * enemy character and waits a set buffer. It then polls each frame until the player character is
 * idle or battle-idle, and finally switches the aim to the pet's look-at target.
 */
using System.Collections;

using Cinemachine;

using JetBrains.Annotations;

using UnityEngine;

public class CameraLookAtReference : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private CharacterRuntimeDictionary characters;

    [NotNull]
    [SerializeField]
    private PlayerReference characterRef;

    [NotNull]
    [SerializeField]
    private PlayerReference enemyRef;

    [SerializeField]
    private float buffer;

    private CinemachineVirtualCamera vmCamera;

    private void Awake()
    {
        vmCamera = GetComponent<CinemachineVirtualCamera>();
    }

    public void LookAt()
    {
        // Without an enemy reference there is nothing to aim at, so the call does nothing.
        if (!enemyRef)
        {
            return;
        }

        // Stopping earlier coroutines keeps only one aiming sequence running when LookAt is called
        // again.
        StopAllCoroutines();
        StartCoroutine(WaitPlayerIdle());
    }

    private IEnumerator WaitPlayerIdle()
    {
        CharacterVisual playerCharacter = characters.Get(characterRef.Reference.Value.PlayerId);
        // Without a pet visual the coroutine waits a single frame and then carries on; it does not
        // wait for the pet to appear.
        if (!playerCharacter.PetVisual)
        {
            yield return null;
        }

        CharacterVisual enemyCharacter = characters.Get(enemyRef.Reference.Value.PlayerId);
        vmCamera.LookAt = enemyCharacter.transform;

        yield return new WaitForSeconds(buffer);

        while (true)
        {
            if (playerCharacter.CurrentUnitState == CharacterState.BattleIdle ||
                playerCharacter.CurrentUnitState == CharacterState.Idle)
            {
                vmCamera.LookAt = playerCharacter.PetVisual.PetLookAtTarget;
                yield break;
            }

            yield return null;
        }
    }
}
