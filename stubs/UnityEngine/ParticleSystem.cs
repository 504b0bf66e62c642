// Stand-in for Unity's UnityEngine API: ParticleSystem, which plays for its duration and then stops unless it loops.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool playing;
        private float startTime;
        private float duration = 5f;
        private bool loop = true;
        private MinMaxGradient startColor = Color.white;

        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playing && (loop || Time.time - startTime < duration);
        public bool isStopped => !isPlaying;
        public bool isEmitting => isPlaying;
        public float time => isPlaying ? Time.time - startTime : 0f;
        public MainModule main => new MainModule(this);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            playing = true;
            startTime = Time.time;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }

        public void Stop() => Stop(true);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            playing = false;
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }

        public void Clear(bool withChildren = true) { }

        private ParticleSystem[] Children() => GetComponentsInChildren<ParticleSystem>(true);

        internal override void OnEngineEnable(bool on)
        {
            if (on && playOnAwake) Play(false);
            if (!on) playing = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get => system.duration; set => system.duration = value; }
            public bool loop { get => system.loop; set => system.loop = value; }
            public bool playOnAwake { get => system.playOnAwake; set => system.playOnAwake = value; }
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
}
