/*
 * Reports this object's GUID once a collider with a CharacterVisual that has a PetVisual enters
 * it, then removes itself.
 */
using UnityEngine;

[RequireComponent(typeof(GuidComponent))]
public class FtueLocationTrigger : MonoBehaviour
{
    [SerializeField] private GuidComponent guidComponent;

    private void OnTriggerEnter(Collider other)
    {

        var character = other.GetComponent<CharacterVisual>();
        if (character && character.PetVisual)
        {
            Singleton<FtueLocationTriggerManager>.Instance.Trigger(guidComponent.Guid);
            // Destroys only this component, not the GameObject, so the trigger fires at most once.
            Destroy(this);
        }
    }
}
