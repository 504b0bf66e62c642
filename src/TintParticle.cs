using UnityEngine;

/// <summary>
/// Tints this particle system and the ones under it.
/// </summary>
public class TintParticle : MonoBehaviour
{
    public void SetParticleSystemStartColor(Color color)
    {
        foreach (var particleSystem in GetComponentsInChildren<ParticleSystem>(true))
        {
            var main = particleSystem.main;
            main.startColor = color;
        }
    }
}
