using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Simulation copy of one fighter's stats: health, shield, buffs, level and progression, traits,
/// abilities and the loadout. Changes of level, progression, traits and player object are announced
/// through the UnityEvents below.
/// </summary>
public class PlayerEntity
{
    private readonly float healthModifier;

    private int level;
    private int progressionPoints;
    private int currentHealth;
    private int shield;
    private bool isEnabled;
    private AbilitySimulation abilityLoadout;
    private PlayerObject playerObject;

    #region Properties

    [ShowInInspector]
    public PlayerObject PlayerObject
    {
        get => playerObject;
        set
        {
            // An evolve or reroll can swap the player object; the same object is silent.
            if (value == playerObject)
            {
                return;
            }

            playerObject = value;
            OnPlayerObjectChanged.Invoke();
        }
    }

    public string PlayerId { get; }
    public bool IsEnemy { get; }

    public string PlayerObjectId => PlayerObject.Guid;
    public string PlayerName => PlayerObject.PlayerName;
    public string PlayerDescription => PlayerObject.PlayerDescription;
    public GameObject CharacterPrefab => PlayerObject.CharacterPrefab;
    public IMatchEffectsObject GemMatchEffects => PlayerObject.GemMatchEffects;
    public IReadOnlyDictionary<ItemScriptableObject, float> ConsumableItemPreference => PlayerObject.ConsumableItemPreference;

    /// <summary>
    /// The player object's health at this level, scaled by the health modifier it was made with.
    /// </summary>
    public int MaxHealth => (int) (PlayerObject.Health.GetValue(level) * healthModifier);
    public int StartingHealth => MaxHealth;

    /// <summary>
    /// MaxHealth plus the health buffs of this battle.
    /// </summary>
    public int CurrentMaxHealth { get; private set; }
    public int CurrentHealth => currentHealth;
    public int Shield => shield;
    public bool DoesShieldAbsorbFinalDamage { get; private set; }
    public int BonusDamage { get; private set; }
    public int BonusHeal { get; private set; }
    public bool IsEnabled => isEnabled;

    public List<GemBuff> GemBuffs { get; } = new List<GemBuff>();
    public List<BuffGemMatch> GemMatchBuffs { get; } = new List<BuffGemMatch>();

    /// <summary>
    /// Where the character stands in the world; null when it has no saved place.
    /// </summary>
    public Vector3? SpawnPosition { get; set; }

    public int Level
    {
        get => level;
        set
        {
            // Fires OnLevelChanged only on a real change.
            if (value == level)
            {
                return;
            }

            level = value;
            OnLevelChanged.Invoke(level);
        }
    }

    public int ProgressionPoints
    {
        get => progressionPoints;
        set
        {
            if (value == progressionPoints)
            {
                return;
            }

            progressionPoints = value;
            OnProgressionPointChanged.Invoke(progressionPoints);
        }
    }

    public AbilitySimulation AbilityLoadout => abilityLoadout;
    public IList<PlayerAbility> Abilities { get; private set; } = new List<PlayerAbility>();
    public IList<Trait> Traits { get; private set; } = new List<Trait>();
    public IList<Trait> BaseTraits { get; private set; } = new List<Trait>();

    #endregion

    #region Events

    public UnityEventInt OnLevelChanged { get; } = new UnityEventInt();
    public UnityEventInt OnProgressionPointChanged { get; } = new UnityEventInt();
    public UnityEvent OnTraitsChanged { get; } = new UnityEvent();
    public UnityEvent OnPlayerObjectChanged { get; } = new UnityEvent();

    #endregion

    /// <summary>
    /// Fields are set directly, so no change events fire during construction. Health starts full.
    /// </summary>
    public PlayerEntity(PlayerObject playerObject, string playerId, int level, float healthModifier, bool isEnemy = false)
    {
        this.playerObject = playerObject;
        PlayerId = playerId;
        this.level = level;
        this.healthModifier = healthModifier;
        IsEnemy = isEnemy;

        CurrentMaxHealth = MaxHealth;
        currentHealth = StartingHealth;
        isEnabled = true;
    }

    public void SetAbilities(IList<PlayerAbility> playerAbilities)
    {
        Abilities = playerAbilities;
    }

    public void SetLoadoutAbility(AbilitySimulation abilitySimulation)
    {
        abilityLoadout = abilitySimulation;
    }

    public void SetTraits(IList<Trait> traits)
    {
        Traits = traits;
        OnTraitsChanged.Invoke();
    }

    public void SetBaseTraits(IList<Trait> baseTraits)
    {
        BaseTraits = baseTraits;
        OnTraitsChanged.Invoke();
    }

    /// <summary>
    /// Health never goes below 0.
    /// </summary>
    public void TakeDamage(int damage)
    {
        currentHealth = Math.Max(0, currentHealth - damage);
    }

    /// <summary>
    /// The heal is capped at the missing health.
    /// </summary>
    public void Heal(int healAmount)
    {
        currentHealth += Math.Max(0, Math.Min(healAmount, CurrentMaxHealth - currentHealth));
    }

    public void SetCurrentHealth(int health)
    {
        currentHealth = Mathf.Clamp(health, 0, CurrentMaxHealth);
    }

    /// <summary>
    /// Raises the maximum and current health together, as the visual twin does.
    /// </summary>
    public void BuffHealth(int healthBuff)
    {
        CurrentMaxHealth += healthBuff;
        currentHealth += healthBuff;
    }

    public void BuffDamage(int damageBuff)
    {
        BonusDamage += damageBuff;
    }

    public void BuffHeal(int healBuff)
    {
        BonusHeal += healBuff;
    }

    public void SetShield(int shieldValue)
    {
        shield = Math.Max(0, shieldValue);
    }

    public void SetEnabled(bool enabled)
    {
        isEnabled = enabled;
    }

    /// <summary>
    /// Back to the start of a battle: full health, no shield, no buffs, enabled.
    /// </summary>
    public void Reset()
    {
        CurrentMaxHealth = MaxHealth;
        currentHealth = StartingHealth;
        shield = 0;
        BonusDamage = 0;
        BonusHeal = 0;
        GemBuffs.Clear();
        GemMatchBuffs.Clear();
        isEnabled = true;
    }

    /// <summary>
    /// Power points: the rounded-up sum of what the pet's base traits and traits give.
    /// </summary>
    public int CalculatePower()
    {
        return (int) Math.Ceiling(BaseTraits.Concat(Traits).Sum(trait => trait.GetAppliedValue()));
    }
}
