// Stand-in for UnityEngine.Playables.PlayState.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }
}
