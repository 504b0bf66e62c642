/*
 * Nameplate indicator that follows one character and registers itself in the shared nameplate
 * dictionary under that character's transform. Kill unregisters it before returning it to the
 * pool.
 */
using JetBrains.Annotations;
using UnityEngine;

public class NameplateUI : IndicatorUI
{
    [NotNull, SerializeField] private NameplateRuntimeDictionary nameplates = default;

    private PlayerUI playerUI = default;
    private UILod lod = default;

    protected override void Awake()
    {
        // Base Awake must run first so follow and canvasGroup are set before Init uses them.
        base.Awake();
        playerUI = GetComponent<PlayerUI>();
        lod = GetComponent<UILod>();
    }

    public void Init(Transform targetTransform, string characterId)
    {
        if (null == targetTransform)
        {
            return;
        }
        follow.Target = targetTransform;
        nameplates.Add(targetTransform, this);

        if (PlayerEntityState.PlayerEntities.TryGetValue(characterId, out var playerEntity))
        {
            playerUI?.SetPlayer(playerEntity);
        }

        // Visibility is taken from the current alpha, so the LOD starts in step with what is on
        // screen.
        isVisible = canvasGroup.alpha > .1f;
        lod?.Init(isVisible);
    }

    public void Kill()
    {
        if (follow.Target)
        {
            nameplates.Remove(follow.Target);
        }
        PoolManager.Despawn(transform);
    }
}
