// Stand-in for Unity's UnityEngine API: ParticleSystem, which keeps whether it plays and its main module's settings.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool playing;
        private float startTime;
        private float duration = 5f;
        private MinMaxGradient startColor = new MinMaxGradient(Color.white);

        public MainModule main => new MainModule(this);

        public void Play()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true))
            {
                p.playing = true;
                p.startTime = Time.time;
            }
        }

        public void Stop()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.playing = false;
        }

        internal override void OnEngineEnable(bool on)
        {
            playing = on;
            startTime = Time.time;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            /// <summary>
            /// Fixed at 5 with no setter here, unlike Unity, where main.duration can be set while
            /// the system is stopped.
            /// </summary>
            public float duration => system.duration;
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }
}
