/*
 * Holds the view-side state of one board gem: level, position, chain and gem health, countdown,
 * tags and an enabled flag. Health and multiplier values are seeded from its GemScriptableObject.
 * Each setter raises its UnityEvent only when the value actually changes, and tag events fire only
 * when the set changes, so listeners get no repeated notices. The CreateGem factories also
 * register the gem in the static GemVisuals dictionary by id; calling a constructor directly skips
 * registration. The file also declares a serializable UnityEvent that takes two GameObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class GemVisual
{
    /// <summary>
    /// Shared by all gems; Dictionary.Add throws ArgumentException on a duplicate id, and nothing
    /// in this class removes entries.
    /// </summary>
    public static Dictionary<string, GemVisual> GemVisuals = new Dictionary<string, GemVisual>();
    private readonly HashSet<GemTag> gemTags = new HashSet<GemTag>();

    private readonly UnityEventInt onCountdownChanged = new UnityEventInt();
    private readonly UnityEventInt onGemHealthChanged = new UnityEventInt();
    private readonly UnityEventInt onChainHealthChanged = new UnityEventInt();
    private readonly UnityEventBool onGemEnabledChanged = new UnityEventBool();

    private readonly string id;
    private readonly GemScriptableObject gemScript;
    /// <summary>
    /// Changing Level afterwards does not recompute health or the multiplier.
    /// </summary>
    private int level;

    private int chainHealth;
    private int gemHealth;
    private int countdown;

    private bool isEnabled = false;

    public string Id => this.id;

    public Vector2Int Position { get; set; }
    public int Level { get => this.level; set => this.level = value; }

    public GemScriptableObject GemScript => this.gemScript;
    public string GemScriptId => this.GemScript.Guid;
    public bool ReduceGemHealthOnNearbyMatched => this.GemScript.ReduceGemHealthOnNearbyMatched;
    public bool CanBeReplaced => this.GemScript.CanBeReplaced;
    public bool CanTapToActivate => this.GemScript.CanTapToActivate;
    public bool IsDestructible => this.GemScript.IsDestructible;

    public int CountDown
    {
        get => this.countdown;
        set
        {
            if (this.countdown != value)
            {
                this.countdown = value;
                this.onCountdownChanged.Invoke(this.countdown);
            }
        }
    }

    /// <summary>
    /// A gem is burning when it has either burning tag.
    /// </summary>
    public bool IsBurning => this.gemTags.Contains(GemTag.BurningNormal) || this.gemTags.Contains(GemTag.BurningHigh);

    public int ChainHealth
    {
        get => this.chainHealth;
        set
        {
            if (this.chainHealth != value)
            {
                this.chainHealth = value;
                this.onChainHealthChanged.Invoke(value);
            }
        }
    }

    public int GemHealth
    {
        get => this.gemHealth;
        set
        {
            if (this.gemHealth != value)
            {
                this.gemHealth = value;
                this.onGemHealthChanged.Invoke(value);
            }
        }
    }

    public int GemMultiplier { get; set; }

    public HashSet<GemTag> GemTags => this.gemTags;

    public bool IsEnabled => this.isEnabled;

    public UnityEventGemTag OnTagAdded { get; } = new UnityEventGemTag();
    public UnityEventGemTag OnTagRemoved { get; } = new UnityEventGemTag();
    public UnityEventInt OnCountdownChanged => this.onCountdownChanged;
    public UnityEventInt OnGemHealthChanged => this.onGemHealthChanged;
    public UnityEventInt OnChainHealthChanged => this.onChainHealthChanged;
    public UnityEventBool OnGemEnabledChanged => this.onGemEnabledChanged;

    public static GemVisual CreateGem(string id, GemScriptableObject gemScript, int level)
    {
        GemVisual gem = new GemVisual(id, gemScript, level);
        GemVisuals.Add(id, gem);

        return gem;
    }

    public static GemVisual CreateGem(string id, GemScriptableObject gemScript, int level, Vector2Int position)
    {
        GemVisual gem = new GemVisual(id, gemScript, level, position);
        GemVisuals.Add(id, gem);

        return gem;
    }

    /// <summary>
    /// Runs the other constructor first, so Position is set after health and the multiplier.
    /// </summary>
    public GemVisual(string id, GemScriptableObject gemScript, int level, Vector2Int position) : this(id, gemScript, level)
    {
        this.Position = position;
    }

    public GemVisual(string id, GemScriptableObject gemScript, int level)
    {
        this.id = id;
        this.gemScript = gemScript;
        this.level = level;
        // Values are read from the progressions at this level and written to the fields directly,
        // so no change events fire during construction.
        this.chainHealth = GemScript.ChainHealthProgression.GetValue(level);
        this.gemHealth = GemScript.GemHealthProgression.GetValue(level);
        InitMultiplier(gemScript, level);
        // Starts enabled, so a first SetEnabled(true) raises nothing.
        this.isEnabled = true;

    }

    /// <summary>
    /// Starts the multiplier at 1 and lets each buff flagged AffectsAllMatchedGems modify it in
    /// list order; other buffs are skipped.
    /// </summary>
    private void InitMultiplier(GemScriptableObject gemScriptObject, int gemLevel)
    {
        EffectModifiers effectModifier = new EffectModifiers()
        {
            Multiplier = 1
        };

        foreach (var buff in gemScript.GemBuffObjects)
        {
            if (buff.AffectsAllMatchedGems)
            {
                buff.ApplyBuff(gemScriptObject, gemLevel, effectModifier);
            }
        }

        this.GemMultiplier = effectModifier.Multiplier;
    }

    public bool IsActiveInPlayerPassive()
    {
        return HasPlayerPassiveTurnEffects();
    }

    public bool IsActiveInEnemyPassive()
    {
        // Burning counts only for the enemy side; the player check looks only at turn effects.
        return HasEnemyPassiveTurnEffects() || this.IsBurning;
    }

    public bool HasPlayerPassiveTurnEffects()
    {
        // Any returns false for an empty effect list.
        return gemScript.PlayerPassiveTurnEffects.Any((effect) => effect.IsEffective());
    }

    public bool HasEnemyPassiveTurnEffects()
    {
        return gemScript.EnemyPassiveTurnEffects.Any((effect) => effect.IsEffective());
    }

    public void AddGemTag(GemTag gemTag)
    {
        // HashSet.Add returns false when the tag is already present, so a duplicate raises no
        // event.
        if (this.gemTags.Add(gemTag))
        {
            this.OnTagAdded.Invoke(gemTag);
        }
    }

    public void RemoveGemTag(GemTag gemTag)
    {
        if (this.gemTags.Remove(gemTag))
        {
            this.OnTagRemoved.Invoke(gemTag);
        }
    }

    /// <summary>
    /// An unchanged value raises no event.
    /// </summary>
    public void SetEnabled(bool isEnabled)
    {
        if (this.isEnabled != isEnabled)
        {
            this.isEnabled = isEnabled;
            this.onGemEnabledChanged.Invoke(isEnabled);
        }
    }
}

/// <summary>
/// Serializable so the inspector can wire listeners that take two GameObjects.
/// </summary>
[Serializable]
public class ITriggerEvent : UnityEvent<GameObject, GameObject>
{
}
