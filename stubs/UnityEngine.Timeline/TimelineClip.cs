// Stand-in for UnityEngine.Timeline.TimelineClip: a clip asset placed on a track at a start time.
using System;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class TimelineClip
    {
        [SerializeField] private Object m_Asset;
        [SerializeField] private double m_Start;
        [SerializeField] private double m_Duration;

        internal TimelineClip()
        {
        }

        public Object asset => m_Asset;
        internal double start => m_Start;
        internal double end => m_Start + m_Duration;
    }
}
