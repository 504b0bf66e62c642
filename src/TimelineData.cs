/// <summary>
/// Pairs a Unity timeline asset with the wrap mode to play it with.
/// </summary>
public struct TimelineData
{
    public UnityEngine.Timeline.TimelineAsset TimelineAsset;
    public UnityEngine.Playables.DirectorWrapMode WrapMode;
}
