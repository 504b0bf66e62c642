/*
 * Shows a capture's pet emotions through a single pooled effect parented under this object. The
 * effect is spawned the first time an emotion arrives and is reused for later ones. DespawnFx or
 * Kill returns it to the pool and clears the reference, so the next emotion spawns a fresh one.
 */
using UnityEngine;

using JetBrains.Annotations;


public class CaptureVisual : MonoBehaviour
{
    [NotNull] [SerializeField] private Transform tameVfxPrefab;
    private TameVisualFx  tameVfx;

    private TameVisualFx SpawnFx()
    {
        if (null == tameVfx)
        {
            tameVfx = PoolManager.Spawn(tameVfxPrefab, Vector3.zero, Quaternion.identity, transform)
                .GetComponent<TameVisualFx>();

            var tameTransform = tameVfx.transform;
            tameTransform.localScale = Vector3.one;
            tameTransform.localPosition = Vector3.zero;
            // The local scale and position are reset first, then the rotation is set in world
            // space to 90 degrees about the up axis.
            tameVfx.transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
        }
        return tameVfx;
    }

    public void DespawnFx()
    {
        if (tameVfx)
        {
            PoolManager.Despawn(tameVfx.transform);
            tameVfx = null;
        }
    }

    public void OnEmotion(TameVisualFx.PetEmotion emotion)
    {
        SpawnFx().OnEmotion(emotion);
    }
    public void Kill()
    {
        DespawnFx();
    }

}
