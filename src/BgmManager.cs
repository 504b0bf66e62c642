/*
 * Plays background music by picking a random MusicSet from one of four lists and playing its intro
 * clip, or a random clip, on the first of two AudioSources. Each frame, Update schedules the next
 * clip on the other source about one second before the current one ends, so the clips join on the
 * DSP clock without a gap. activeMusicSet is shared by Play, Update and IsPlaying. Update restarts
 * the set when nothing is playing and stops it while its mixer group is muted.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class BgmManager : Singleton<BgmManager>
{
    [SerializeField] private List<MusicSet> worldBgmSets;
    [SerializeField] private List<MusicSet> battleBgmSets;
    [SerializeField] private List<MusicSet> battleVictoryMusicSets;
    [SerializeField] private List<MusicSet> battleDefeatMusicSets;

    private const int NUM_AUDIO_SOURCES = 2;

    /// <summary>
    /// Two sources take turns, so one can be scheduled while the other is still sounding.
    /// </summary>
    private readonly List<AudioSource> audioSources = new List<AudioSource>(NUM_AUDIO_SOURCES);
    /// <summary>
    /// Seconds ahead of the next start time at which that start is scheduled.
    /// </summary>
    private const double BUFFER_TIME = 1.0f;

    private bool isRunning = false;
    private MusicSet activeMusicSet;
    private int currentBgmIndex = 0;
    private int nextAudioSourceIndex;
    private double nextEventTime;

    protected override void Awake()
    {
        base.Awake();

        // A duplicate instance gets no sources.
        if (Instance != this)
        {
            return;
        }

        for (int i = 0; i < NUM_AUDIO_SOURCES; ++i)
        {
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSources.Add(audioSource);
        }
    }

    private void Update()
    {
        if (activeMusicSet != null)
        {
            // Calls Stop on every frame while the group is muted, and replays the set once it is
            // unmuted.
            if (AudioManager.Instance.IsMuted(activeMusicSet.MixerGroup))
            {
                Stop();
            }
            else if (!IsPlaying(activeMusicSet))
            {
                // If there is an activeMusicSet but it is not being played, play it.
                Play(activeMusicSet);
            }
        }

        if (!isRunning)
        {
            return;
        }

        // With nextEventTime 100, this runs once dspTime passes 99, and a 30-second clip moves
        // nextEventTime to 130.
        if (AudioSettings.dspTime > nextEventTime - BUFFER_TIME)
        {
            // The clips loop in order: with 3 clips, index 2 wraps to 0.
            currentBgmIndex = (currentBgmIndex + 1 ) % activeMusicSet.Clips.Count;
            AudioClip clip = activeMusicSet.Clips[currentBgmIndex];

            AudioSource audioSource = audioSources[nextAudioSourceIndex];
            nextAudioSourceIndex = (nextAudioSourceIndex + 1) % audioSources.Count;

            audioSource.clip = clip;
            audioSource.volume = activeMusicSet.Volume;
            audioSource.outputAudioMixerGroup = activeMusicSet.MixerGroup;
            audioSource.PlayScheduled(nextEventTime);

            nextEventTime += clip.length;
        }
    }

    public void PlayBattleMusic()
    {
        Play(battleBgmSets);
    }

    public void PlayWorldMusic()
    {
        Play(worldBgmSets);
    }

    public void PlayBattleDefeatMusic()
    {
        Play(battleDefeatMusicSets);
    }

    public void PlayBattleVictoryMusic()
    {
        Play(battleVictoryMusicSets);
    }

    private void Play(MusicSet musicSet)
    {
        // A set with an intro but no clips plays the intro once and does not loop.
        if (!musicSet.IntroClip && musicSet.Clips.Count == 0)
        {
            Debug.LogWarning($"Music set {musicSet.name} has no clips!");
            return;
        }
        
        Stop();
        activeMusicSet = musicSet;

        // activeMusicSet stays set, so Update can start it when the group is unmuted.
        if (AudioManager.Instance.IsMuted(activeMusicSet.MixerGroup))
        {
            return;
        }

        // The index is chosen even when an intro plays, so the loop starts at the clip after it.
        currentBgmIndex = Random.Range(0, activeMusicSet.Clips.Count);

        AudioClip clip = activeMusicSet.IntroClip ? activeMusicSet.IntroClip : activeMusicSet.Clips[currentBgmIndex];
        AudioSource firstAudioSource = audioSources[0];
        // Source 0 is busy with the first clip, so the next clip goes to source 1.
        nextAudioSourceIndex = 1;

        firstAudioSource.clip = clip;
        firstAudioSource.volume = activeMusicSet.Volume;
        firstAudioSource.outputAudioMixerGroup = activeMusicSet.MixerGroup;
        firstAudioSource.Play();

        // If we still have clips to play, queue up the next
        if (activeMusicSet.Clips.Count > 0)
        {
            nextEventTime = AudioSettings.dspTime + clip.length;
            isRunning = true;
        }
    }

    private void Play(List<MusicSet> musicSetList)
    {
        // Music from the same list keeps playing and is not restarted.
        if (musicSetList.Contains(activeMusicSet))
        {
            return;
        }
        
        MusicSet nextMusicSet = musicSetList[Random.Range(0, musicSetList.Count)];
        Play(nextMusicSet);
    }

    public void Stop()
    {
        isRunning = false;
        // activeMusicSet is kept.
        nextEventTime = 0;

        audioSources.ForEach(audioSource => audioSource.Stop());
    }

    private bool IsPlaying(MusicSet musicSet)
    {
        return (isRunning || audioSources.Exists(audioSource => audioSource.isPlaying)) && musicSet != null && activeMusicSet == musicSet;
    }
}
