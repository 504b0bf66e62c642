/*
 * Shows or hides a particle effect marking a spawn point. While enabled, each instance stays
 * registered in a shared runtime set.
 */
using JetBrains.Annotations;
using UnityEngine;

public class SpawnPointIndicator : MonoBehaviour
{
    [NotNull] [SerializeField]
    private SpawnPointIndicatorRuntimeSet spawnPointIndicatorRuntimeSet;

    [NotNull] [SerializeField]
    private ParticleSystem particleSystem;
    
    void OnEnable()
    {
        spawnPointIndicatorRuntimeSet.Add(this);
    }

    void OnDisable()
    {
        spawnPointIndicatorRuntimeSet.Remove(this);
    }

    /// <summary>
    /// The object is activated before Play and Stop runs before deactivation, so the effect starts
    /// and ends cleanly.
    /// </summary>
    public void Show()
    {
        particleSystem.gameObject.SetActive(true);
        particleSystem.Play();
    }
    
    public void Hide()
    {
        particleSystem.Stop();
        particleSystem.gameObject.SetActive(false);
    }
}
