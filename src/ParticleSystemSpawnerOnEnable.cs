/*
 * Spawns a pooled particle effect each time the component is enabled and despawns it on disable.
 * Spawn falls back to this object's transform when no parent is set, and places the effect at the
 * parent's origin.
 */
using UnityEngine;

public class ParticleSystemSpawnerOnEnable : MonoBehaviour
{
    public ParticleSystem poolableEffectPrefab;
    public Transform parent;
    private Transform effect;

    void OnEnable()
    {
        Spawn();
    }

    public void Spawn()
    {
        if (parent == null)
        {
            parent = transform;
        }
        
        effect = PoolManager.Spawn(poolableEffectPrefab.transform, parent);
        effect.localPosition = Vector3.zero;
    }

    private void OnDisable()
    {
        Kill();
    }

    public void Kill()
    {
        if (effect == null)
        {
            return;
        }
        
        PoolManager.Despawn(effect);
    }

}
