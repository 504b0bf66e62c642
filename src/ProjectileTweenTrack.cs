using UnityEngine.Timeline;

/// <summary>
/// Timeline track of ProjectileTweenClip clips that fly a projectile from its start to its end.
/// </summary>
public class ProjectileTweenTrack : TrackAsset
{
}
