/*
 * Plays a projectile timeline between a start and an end transform, and calls back when the
 * director stops. Before playing, it can rotate the projectile about Z so that its up axis points
 * from start to end. SetBend writes MaxBend into every clip of the first ProjectileTweenTrack and
 * rebuilds the graph so the change reaches the playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class Projectile : MonoBehaviour
{
    [NotNull, SerializeField] private Transform startTransform;
    [NotNull, SerializeField] private Transform endTransform;

    [NotNull, SerializeField] private PlayableDirector director;

    [SerializeField] private bool shouldRotateTowardsTarget;

    /// <summary>
    /// Duration of the director's current asset.
    /// </summary>
    public double Duration => this.director.duration;

    private Action onTimelineComplete;

    private void OnEnable()
    {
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

    [Button]
    public void Play()
    {
        Vector3 currentEndPosition = endTransform.position;
        Vector3 currentStartPosition = startTransform.position;

        if (shouldRotateTowardsTarget)
        {
            // Angle about the Z axis, measured from up; an end point directly to the right gives
            // -90 degrees.
            float angle = Vector3.SignedAngle(Vector3.up, endTransform.position - startTransform.position,
                Vector3.forward);
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }

        // If the start and end points are children of this transform, rotating would move them;
        // writing back the captured positions keeps them where they were in world space.
        endTransform.position = currentEndPosition;
        startTransform.position = currentStartPosition;

        // This overload does not touch onTimelineComplete, so the callback from the last
        // positional Play stays set and can fire again.
        director.Play();
    }

    public void Play(Vector3 startPosition, Vector3 endPosition, Action onComplete = null)
    {
        if (shouldRotateTowardsTarget)
        {
            float angle = Vector3.SignedAngle(Vector3.up, endPosition - startPosition,
                Vector3.forward);
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }

        // Positions are set after the rotation, so rotating cannot displace them.
        startTransform.position = startPosition;
        endTransform.position = endPosition;

        this.onTimelineComplete = onComplete;

        this.director.Play();
    }

    public void SetBend(float maxBend)
    {
        var timeline = this.director.playableAsset as TimelineAsset;
        if (timeline != null)
        {
            var track = (ProjectileTweenTrack)timeline.GetOutputTracks()
                .FirstOrDefault((outputTrack) => outputTrack.GetType() == typeof(ProjectileTweenTrack));

            if (track != null)
            {

                IEnumerable<TimelineClip> clips = track.GetClips();
                foreach(TimelineClip clip in clips)
                {
                    // Each clip on the track is cast to ProjectileTweenClip, and every clip gets
                    // the same bend.
                    ProjectileTweenClip projectileTweenClip = (ProjectileTweenClip)clip.asset;
                    projectileTweenClip.template.MaxBend = maxBend;
                }
                this.director.RebuildGraph();
            }
        }
    }
}
