using UnityEngine;

/// <summary>
/// Action for playing visuals during ability cast
/// </summary>
public class AbilityVisualCastAction : BoardEffectAction
{
    /// <summary>
    /// Also carries Id, Positions and BuffTags inherited from BoardEffectAction.
    /// </summary>
    public bool IsSingleProjectile = false;
    public GameObject AbilityMissilePrefab;
}
