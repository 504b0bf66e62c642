/*
 * Plays timelines on a character's PlayableDirector and calls back when the director stops. The
 * short Play overload starts a timeline at once. The lane overload wraps the start in a command
 * sequence passed to the visual system's AddBlocking, with the executing and blocking lanes. If
 * the timeline runs past the length returned by GetDuration, it also adds a wait for the remaining
 * time on the character lane alone. Completion callbacks are kept in one field and fire from the
 * director's stopped event, which is subscribed only while enabled. The setters move the start and
 * attack transforms and show an item as a sprite or as a spawned prefab.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class CharacterDirector : MonoBehaviour
{
    [SerializeField] private Transform startTransform;
    [SerializeField] private Transform attackTarget;
    [SerializeField] private SpriteRenderer item;
    [NotNull, SerializeField] private PlayableDirector director;

    /// <summary>
    /// Holds the callback for the latest Play call only; DirectorOnStopped invokes it, and each
    /// Play replaces it.
    /// </summary>
    private Action onTimelineComplete;
    private Transform itemSpawnedPrefab;
    /// <summary>
    /// Set only inside the lane overload, and only when a timeline was already playing; it fires at
    /// the next such replacement, before the new timeline starts.
    /// </summary>
    private Action onTimelineChanged;

    private void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable so a disabled character gets no stop events.
        director.stopped += DirectorOnStopped;
    }

    private void OnDisable()
    {
        director.stopped -= DirectorOnStopped;
    }

    private void DirectorOnStopped(PlayableDirector playableDirector)
    {
        this.onTimelineComplete?.Invoke();
    }

    public void Play(TimelineAsset playableAsset, DirectorWrapMode wrapMode = DirectorWrapMode.Hold, Action onComplete = null)
    {
        // The callback is stored after Play, as in the lane overload: a timeline that Play stops
        // runs its own callback, not this one.
        this.director.Play(playableAsset, wrapMode);
        this.onTimelineComplete = onComplete;
    }

    public void Play(TimelineAsset playableAsset, CommandPlayback.Lane executingLane, CommandPlayback.Lane blockingLane, CommandPlayback.Lane characterLane,DirectorWrapMode wrapMode = DirectorWrapMode.Hold, Action onComplete = null, Action onChanged = null, Action onPlay = null)
    {
        // The blocking length comes from GetDuration, is cast to float and is clamped to at least
        // float.Epsilon, so a null asset or a zero-length track still yields a positive wait.
        double tau = System.Math.Max((float)GetDuration(playableAsset), float.Epsilon);

        // Merging the character lane into both masks with |= makes the first command occupy this
        // character's lane as well as the caller's lanes.
        executingLane |= characterLane;
        blockingLane |= characterLane;

        Singleton<Boot>.Instance.VisualSystem.AddBlocking(CommandLibrary.Commands.Sequence(
            CommandLibrary.Commands.Do(() =>
            {
                // When nothing is playing, onChanged from this call is never stored, so it never
                // fires.
                if (director.state == PlayState.Playing)
                {
                    this.onTimelineChanged?.Invoke();
                    this.onTimelineChanged = onChanged;
                }

                // onPlay runs before the director starts, so it can prepare state the timeline
                // reads on its first frame.
                onPlay?.Invoke();
                
                this.director.Play(playableAsset, wrapMode);
                this.onTimelineComplete = onComplete;

            }),
            CommandLibrary.Commands.WaitForSeconds(tau)
        ), executingLane, blockingLane);

        // Example: a 3 s timeline with a 1.2 s blocking_track gives a 1.8 s wait that holds only
        // the character lane; with no such track, tau equals the full duration and no wait is
        // added.
        var restDuration = System.Math.Max(0, playableAsset.duration - tau);
        if (restDuration > 0)
        {
            Singleton<Boot>.Instance.VisualSystem.AddBlocking(CommandLibrary.Commands.WaitForSeconds(restDuration),
                characterLane, characterLane);
        }
    }

    /// <summary>
    /// Returns the duration of the first output track named "blocking_track", otherwise the whole
    /// timeline's duration, and 0 for a null asset.
    /// </summary>
    private static double GetDuration(TimelineAsset playableAsset)
    {
        if (playableAsset != null)
        {
            var track = playableAsset.GetOutputTracks().FirstOrDefault(outputTrack => outputTrack.name == "blocking_track");
            if (track != null)
            {
                return track.duration;
            }

            return playableAsset.duration;
        }

        return 0.0;
    }

    public void SetAttackTarget(Vector3 position)
    {
        this.attackTarget.position = position;
    }

    public void SetStartPosition(Vector3 position)
    {
        this.startTransform.position = position;
    }

    public void SetItem(ItemScriptableObject itemObject)
    {
        this.item.sprite = itemObject.Icon;
        // Sets an absolute rotation of 45 degrees about the world Y axis, which replaces any
        // earlier rotation of the item.
        this.item.transform.rotation = Quaternion.AngleAxis(45.0f, Vector3.up);
    }

    public void SetItem(Transform itemPrefab)
    {
        // The sprite is cleared so that only the spawned prefab shows; the prefab is parented
        // under the item and centred on its local origin.
        this.item.sprite = null;
        this.itemSpawnedPrefab = PoolManager.Spawn(itemPrefab, this.item.transform);
        this.itemSpawnedPrefab.localPosition = Vector3.zero;
    }

    public void ResetPlayable()
    {
        this.director.Reset();
    }
}
