using UnityEngine;

/// <summary>
/// Damage board effect. It inherits Id, Positions and BuffTags.
/// </summary>
public class PlayerTakeDamageEffectAction : BoardEffectAction
{
    public Transform onPlayerHealthDamageEffectPrefab;
    public bool IsBurning;
    public string AttackerId; // This is used only for visuals
}
