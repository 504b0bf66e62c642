using UnityEngine;

/// <summary>
/// A looping effect attached to a gem, such as burning. Play starts every particle system under it.
/// </summary>
public class FxGem : MonoBehaviour
{
    public void Play()
    {
        foreach (var particle in GetComponentsInChildren<ParticleSystem>())
        {
            particle.Play();
        }
    }
}
