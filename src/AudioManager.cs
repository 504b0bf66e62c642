using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Knows which mixer groups the player has muted; the choice is kept in PlayerPrefs under the group's
/// name.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    private const string MutedKeyPrefix = "AudioMuted_";

    /// <summary>
    /// Output that goes to no mixer group is never muted.
    /// </summary>
    public bool IsMuted(AudioMixerGroup mixerGroup)
    {
        return mixerGroup != null && PlayerPrefs.GetInt(MutedKeyPrefix + mixerGroup.name, 0) == 1;
    }
}
