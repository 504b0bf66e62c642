// Stand-in for UnityEngine.Audio.AudioMixerGroup, a mixer channel an AudioSource outputs to; nothing is mixed.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup()
        {
        }
    }
}
