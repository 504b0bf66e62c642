using UnityEngine.Playables;

public static class PlayableDirectorExtension
{
    /// <summary>
    /// Stops the director and rewinds it to its first frame.
    /// </summary>
    public static void Reset(this PlayableDirector director)
    {
        director.Stop();
        director.time = 0;
        director.Evaluate();
    }
}
