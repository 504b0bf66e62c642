/*
 * Each time the camera update is called, places the follow and look-at marker transforms at fixed
 * offsets from the enemy character. The cached visual is cleared when the component is disabled.
 */
using JetBrains.Annotations;

using UnityEngine;

public class PetCaptureCamera : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private CharacterRuntimeDictionary characters;

    [NotNull]
    [SerializeField]
    private PlayerReference enemyReference;

    [NotNull]
    [SerializeField]
    public Transform followTransform;

    [NotNull]
    [SerializeField]
    public Transform lookatTransform;

    [SerializeField]
    private Vector3 followOffset;

    [SerializeField]
    private Vector3 lookatOffset;

    private CharacterVisual characterVisual;
    private void OnDisable()
    {
        characterVisual = null;
    }

    public void OnCameraUpdate()
    {
        // The lookup is redone on every call, so the markers track whichever visual is registered
        // for the enemy id at that moment.
        characterVisual = characters.Get(enemyReference.Reference.Value.PlayerId);
        followTransform.position =  characterVisual.transform.position + followOffset;
        lookatTransform.position = characterVisual.transform.position + lookatOffset;
    }
}
