using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a clean-up callback once a spawned effect has played for its duration.
/// </summary>
public class ParticleSystemCleanUp : MonoBehaviour
{
    public void CleanUpAfterDuration(Action onCleanUp, float duration)
    {
        StartCoroutine(CleanUp(onCleanUp, duration));
    }

    private IEnumerator CleanUp(Action onCleanUp, float duration)
    {
        yield return new WaitForSeconds(duration);
        onCleanUp?.Invoke();
    }
}
