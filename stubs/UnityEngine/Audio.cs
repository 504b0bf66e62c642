// Stand-in for Unity's UnityEngine API: AudioClip, AudioSource (plays for the clip's length) and AudioSettings.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private double startAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying =>
            playing && AudioSettings.dspTime >= startAt && (loop || clip == null || AudioSettings.dspTime - startAt < clip.length);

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
