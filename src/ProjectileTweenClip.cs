using UnityEngine.Playables;

/// <summary>
/// One flight on a ProjectileTweenTrack; template holds its settings.
/// </summary>
public class ProjectileTweenClip : PlayableAsset
{
    public ProjectileTweenBehaviour template = new ProjectileTweenBehaviour();
}
