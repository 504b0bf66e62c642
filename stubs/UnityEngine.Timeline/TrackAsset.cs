// Stand-in for UnityEngine.Timeline.TrackAsset: a track of clips; it spans its first clip's start to its
// last clip's end.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] private List<TimelineClip> m_Clips = new List<TimelineClip>();

        internal double start => m_Clips.Count > 0 ? m_Clips.Min(c => c.start) : 0.0;
        internal double end => m_Clips.Count > 0 ? m_Clips.Max(c => c.end) : 0.0;

        public override double duration => end - start;

        public IEnumerable<TimelineClip> GetClips() => m_Clips;
    }
}
