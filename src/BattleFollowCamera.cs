/*
 * When a battle starts, moves a marker transform to the midpoint of the hero and enemy battle
 * positions and makes the virtual camera follow it.
 */
using Cinemachine;

using JetBrains.Annotations;

using UnityEngine;

public class BattleFollowCamera : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private Transform followTarget;

    [NotNull]
    [SerializeField]
    private Transform battleLocation;

    private CinemachineVirtualCamera vmCamera;

    private void Awake()
    {
        vmCamera = GetComponent<CinemachineVirtualCamera>();
    }

    public void OnBattleStart()
    {
        // Half the sum is the midpoint: a hero at (0,0,0) and an enemy at (4,0,2) place the marker
        // at (2,0,1).
        battleLocation.position = 0.5f * (SpawnManager.Instance.SpawnPoint.HeroBattlePosition.position + SpawnManager.Instance.SpawnPoint.EnemyBattlePosition.position);
        FocusOn(battleLocation.transform);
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

    private void StopFocusOn()
    {
        if (vmCamera.Follow != null)
        {
            // The placeholder is first moved to the old target's position and followed instead, so
            // the camera stops tracking the previous transform without a jump.
            followTarget.position = vmCamera.Follow.position;
            vmCamera.Follow = followTarget;
        }
    }
}
