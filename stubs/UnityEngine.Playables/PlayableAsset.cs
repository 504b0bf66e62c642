// Stand-in for UnityEngine.Playables.PlayableAsset: an asset a director plays; without a length of its
// own it lasts for ever.
namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => double.PositiveInfinity;
    }
}
