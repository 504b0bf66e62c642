/*
 * Does its work at initialization rather than when applied. It wraps its buff definition and the
 * given level into an AbilityBuff and adds it to the loadout of the player whose id it receives.
 * Its apply overloads do nothing.
 */
using System;

using JetBrains.Annotations;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.EventSystems;

[Serializable]
public class AddAbilityBuffEffect : NonTargetedEffect
{
    [SerializeField]
    private BaseAbilityBuffObject abilityBuffObject;

    public override void Initialize(string playerId, int level)
    {
        // The null-conditional operators skip the call when the entity or its loadout is null.
        PlayerEntityState.PlayerEntities[playerId]?.AbilityLoadout?.AddAbilityBuff(new AbilityBuff(abilityBuffObject, level));
    }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    { }

}
