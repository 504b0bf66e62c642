// Stand-in for UnityEngine.Playables.DirectorWrapMode: what a director does at its asset's end.
namespace UnityEngine.Playables
{
    public enum DirectorWrapMode
    {
        Hold,
        Loop
    }
}
