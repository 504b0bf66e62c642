// Stand-in for Unity's UnityEngine API: AudioClip, AudioSource (keeps its clip and whether it plays) and AudioSettings.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Always 0 here; Unity gives the clip's length in seconds.
        /// </summary>
        public float length { get; }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private double startAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// Unlike Unity's, stays true after the clip's end.
        /// </summary>
        public bool isPlaying => playing;

        public void Play() => PlayScheduled(AudioSettings.dspTime);

        public void PlayScheduled(double time)
        {
            playing = true;
            startAt = time;
        }

        public void Stop() => playing = false;

        internal override void OnEngineEnable(bool on)
        {
            if (on && playOnAwake && clip != null) Play();
            if (!on) playing = false;
        }
    }

    public static class AudioSettings
    {
        public static double dspTime => Time.unscaledTime;
    }
}
