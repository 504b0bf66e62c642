using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// A one-shot animation on a gem. It plays its timeline, then runs onComplete and, unless told to
/// stay, returns itself to the pool.
/// </summary>
public class GemFxAnimation : MonoBehaviour
{
    [SerializeField] private PlayableDirector director;

    public void Play(bool despawnOnComplete = true, Action onComplete = null)
    {
        StartCoroutine(DoPlay(despawnOnComplete, onComplete));
    }

    private IEnumerator DoPlay(bool despawnOnComplete, Action onComplete)
    {
        director.time = 0;
        director.Play();
        yield return new WaitForSeconds((float) director.duration);

        onComplete?.Invoke();
        if (despawnOnComplete)
        {
            PoolManager.Despawn(transform);
        }
    }
}
