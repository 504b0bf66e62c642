/*
 * Asset that holds an optional intro clip, a list of looping clips, a volume and a mixer group for
 * one piece of background music.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName="Audio/MusicSet")]
public class MusicSet : ScriptableObject
{
    [SerializeField, NotNull] private AudioClip introClip;
    /// <summary>
    /// These are played in turn after the intro, and the list wraps back to the start.
    /// </summary>
    [SerializeField] private List<AudioClip> clips;
    [SerializeField, Range(0, 1)] private float volume = 1;
    [SerializeField] private AudioMixerGroup mixerGroup;

    public AudioClip IntroClip => introClip;
    public List<AudioClip> Clips => clips;
    public float Volume => volume;
    public AudioMixerGroup MixerGroup => mixerGroup;
}
