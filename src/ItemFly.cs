/*
 * Pooled UI animation for an icon: Play sets the sprite, moves the start and end anchors and
 * starts the PlayableDirector. With autoDestroy set, the director's stopped event returns the
 * object to the pool.
 */
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class ItemFly : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private Image collectibleHolder;

    [NotNull]
    [SerializeField]
    private PlayableDirector director;

    [NotNull]
    [SerializeField]
    private RectTransform startPosition;

    [NotNull]
    [SerializeField]
    private RectTransform endPosition;

    [SerializeField]
    private bool autoDestroy = true;

    public void Play(Sprite image, Vector3 start, Vector3 end)
    {
        // A null sprite keeps whatever sprite this pooled instance showed last.
        if (image != null)
        {
            collectibleHolder.sprite = image;
        }
        startPosition.transform.position = start;
        endPosition.transform.position = end;
        director.Play();
    }

    private void OnEnable()
    {
        if (autoDestroy)
        {
            director.stopped += OnPlayableStopped;
        }
    }

    private void OnDisable()
    {
        // Unsubscribing when autoDestroy was off is harmless, because removing an absent handler
        // does nothing.
        director.stopped -= OnPlayableStopped;
    }

    private void OnPlayableStopped(PlayableDirector playable)
    {
        if (playable == director)
        {
            PoolManager.Despawn(transform);
        }
    }
}
