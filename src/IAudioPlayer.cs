/*
 * Contract for any object that can start its audio through one call.
 */
using UnityEngine;

public interface IAudioPlayer
{
    void Play();
}
