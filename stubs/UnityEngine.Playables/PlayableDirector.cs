// Stand-in for UnityEngine.Playables.PlayableDirector: plays its asset on the frame loop for the asset's
// duration, then stops and raises stopped (with Loop it starts over instead). Disabling it stops it.
using System;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;
        [SerializeField] private DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;

        public event Action<PlayableDirector> stopped;

        public PlayState state { get; private set; }
        public double time { get; set; }
        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0.0;

        public PlayableAsset playableAsset
        {
            get => m_PlayableAsset;
            set
            {
                if (m_PlayableAsset == value) return;
                m_PlayableAsset = value;
                time = 0.0;
            }
        }

        public void Play()
        {
            if (m_PlayableAsset == null || state == PlayState.Playing || !isActiveAndEnabled) return;
            state = PlayState.Playing;
            Host.OnFrame += Tick;
        }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            m_WrapMode = mode;
            Play(asset);
        }

        public void Stop()
        {
            time = 0.0;
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            Host.OnFrame -= Tick;
            stopped?.Invoke(this);
        }

        /// <summary>
        /// Empty here, unlike Unity, where Evaluate evaluates the director's graph at its current
        /// time.
        /// </summary>
        public void Evaluate()
        {
        }

        public void RebuildGraph()
        {
        }

        internal override void OnEngineEnable(bool on)
        {
            if (!on) Stop();
            else state = PlayState.Paused;
        }

        private void Tick()
        {
            if (destroyed)
            {
                Host.OnFrame -= Tick;
                return;
            }
            time += Time.deltaTime;
            if (time < duration) return;
            // Hold stops here and raises stopped, unlike Unity, where Hold keeps the director
            // playing on its last frame.
            if (m_WrapMode == DirectorWrapMode.Loop && duration > 0.0) time %= duration;
            else Stop();
        }
    }
}
