/*
 * When applied, registers itself in a player's gem match buff list. It exposes which gems it
 * covers, the match priorities it uses and the effect to run, so code reading that list can query
 * it. All apply overloads register the same way and ignore their target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.EventSystems;

[Serializable]
public class BuffGemMatch : NonTargetedEffect
{
    [SerializeField] [NotNull] List<GemScriptableObject> buffedGems;
    [SerializeField] [NotNull] private List<GemMatchPriority> matchTypes;
    [SerializeField] private BaseEffectScriptable buffEffect;

    [SerializeField]
    private PlayerReference playerReference;

    [NotNull]
    public List<GemMatchPriority> MatchTypes => matchTypes;
    public BaseEffectScriptable BuffEffect => buffEffect;

    public bool DoesAffect(GemScriptableObject gem)
    {
        // Returns true if any listed gem equals the given one, so an empty list affects no gem.
        return buffedGems.Any(buffGem => buffGem == gem);
    }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        // The effect object itself is added, so every registration shares its serialized settings,
        // and the level is not recorded.
        playerReference.GemMatchBuffs.Add(this);
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyAbilityEffect(level);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    { }
}
