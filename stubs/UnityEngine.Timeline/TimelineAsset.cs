// Stand-in for UnityEngine.Timeline.TimelineAsset: its tracks; it lasts until the end of its last clip.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        [SerializeField] private List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public override double duration => m_Tracks.Count > 0 ? m_Tracks.Max(t => t.end) : 0.0;

        public IEnumerable<TrackAsset> GetOutputTracks() => m_Tracks;
    }
}
