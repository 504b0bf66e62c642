/*
 * Holds the visual-side state of one player entity, such as its level, current and buffed maximum
 * health, abilities and animation lane, and announces each change through UnityEvents. BuffHealth,
 * Heal, TakeDamage and Reset change health directly and always raise OnHealthChanged, while the
 * property setters raise their events only when the value actually changes.
 * SetPlayerAbilityVisuals rewires the per-ability subscriptions into this object's
 * OnActivateAbility and OnEnrage events. The static GetLaneForPlayer resolves a lane through the
 * shared PlayerEntityState.PlayerVisualEntities lookup.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine.Events;

public class PlayerEntityVisual : IPlayerEntityVisual
{
    /// <summary>
    /// This maximun health value is visual based and may differ from player entity max health due to
    /// items and abilities that provide health bonus
    /// </summary>
    public int CurrentMaxHealth { get; private set; }

    /// <summary>
    /// The constructor writes these backing fields directly, so no change events fire on creation.
    /// </summary>
    int level;
    int progressionPoint;
    int currentHealth;
    AbilityVisual abilityLoadout;
    
    #region Properties
    
    [ShowInInspector]
    public PlayerObject PlayerObject { get; set; }

    /// <summary>
    /// These are construction-time values that Reset restores; later buffs change only
    /// CurrentMaxHealth.
    /// </summary>
    public int StartingHealth => startingHealth;
    public int MaxHealth => maxHealth;
    
    public IMatchEffectsObject GemMatchEffects => PlayerObject.GemMatchEffects;

    [ShowInInspector]
    public UnityEngine.GameObject CharacterPrefab => PlayerObject.CharacterPrefab;

    public string PlayerName => PlayerObject.PlayerName;
    public string PlayerDescription => PlayerObject.PlayerDescription;

    public string PlayerId { get; }
    public bool IsEnemy { get; }

    public int Level
    {
        get => level;
        set
        {
            // Setting the same level does nothing and raises no OnLevelChanged.
            if (value == level)
            {
                return;
            }

            level = value;
            OnLevelChanged.Invoke(level);
        }
    }


    public int CurrentHealth
    {
        get => currentHealth;
        set
        {
            // Unlike BuffHealth, Heal and TakeDamage, this setter raises OnHealthChanged only when
            // the value changes.
            if (currentHealth == value)
            {
                return;
            }

            currentHealth = value;
            OnHealthChanged.Invoke(currentHealth);
        }
    }

    public int BonusDamage { get; set; }

    public AbilityVisual AbilityLoadout => abilityLoadout;

    public IList<PlayerAbilityVisual> Abilities { get; private set; } = new List<PlayerAbilityVisual>();

    /// <summary>
    /// Which animation lane to attach animation to
    /// </summary>
    public CommandPlayback.Lane AnimationLane { get; set; }

    #endregion

    #region Events

    public UnityEventAttack OnAttack { get; } = new UnityEventAttack();
    public UnityEventInt OnHeal { get; } = new UnityEventInt();
    public UnityEventDamage OnTakeDamage { get; } = new UnityEventDamage();

    public UnityEventInt OnGainHealth { get; } = new UnityEventInt();
    public UnityEventItemUseAction OnUseItem { get; } = new UnityEventItemUseAction();

    public UnityEventInt OnHealthChanged { get; } = new UnityEventInt();

    public UnityEventInt OnLevelChanged { get; } = new UnityEventInt();
    public UnityEvent OnAbilitiesChanged { get; } = new UnityEvent();

    public UnityEventBool OnActivateAbility { get; } = new UnityEventBool();
    public UnityEventInt OnEnrage { get; } = new UnityEventInt();

    public UnityEvent OnPlayerAbilitiesChanged { get; } = new UnityEvent();
    
    public UnityEventBool OnEnabled { get; } = new UnityEventBool();
    #endregion

    /// <summary>
    /// Holds the per-ability subscriptions; SetPlayerAbilityVisuals clears it so that only the
    /// latest list forwards events.
    /// </summary>
    readonly CompositeDisposable playerAbilityDisposable = new CompositeDisposable();

    bool isEnabled;
    int startingHealth;
    int maxHealth;

    public PlayerEntityVisual(PlayerObject playerObject, string playerId, int level, int startingHealth, int maxHealth, bool isEnemy = false)
    {
        PlayerObject = playerObject;
        this.level = level;
        PlayerId = playerId;

        this.startingHealth = startingHealth;
        this.maxHealth = maxHealth;

        CurrentMaxHealth = this.MaxHealth;
        currentHealth = this.StartingHealth;
        IsEnemy = isEnemy;
        isEnabled = true;
    }

    public void SetPlayerAbilityVisuals(IList<PlayerAbilityVisual> playerAbilityVisuals)
    {
        // Clearing first stops abilities from a previous list from still forwarding activations or
        // enrage turns.
        playerAbilityDisposable.Clear();

        // Stores the caller's list object itself, so later changes made to that list show up in
        // Abilities.
        Abilities = playerAbilityVisuals;
        foreach (PlayerAbilityVisual playerAbilityVisual in playerAbilityVisuals)
        {
            playerAbilityVisual.OnActivateAbility
                .AsObservable()
                .Subscribe(_ =>
                {
                    // Abilities whose script turns off the cast animation are not forwarded; the
                    // forwarded bool is IsEnrageAbility.
                    if (playerAbilityVisual.AbilityScript.PlayCastAnimation)
                    {
                        OnActivateAbility.Invoke(playerAbilityVisual.AbilityScript.IsEnrageAbility);
                    }
                })
                .AddTo(playerAbilityDisposable);

            playerAbilityVisual.OnEnrage.AsObservable()
                .Subscribe(turn => OnEnrage.Invoke(turn))
                .AddTo(playerAbilityDisposable);
        }

        OnPlayerAbilitiesChanged.Invoke();
    }
    
    public void BuffHealth(int healthBuff)
    {
        // Raises max and current health by the same amount, so 100 max and 80 current with a buff
        // of 20 become 120 and 100; OnHealthChanged fires even for a zero buff.
        CurrentMaxHealth += healthBuff;
        currentHealth += healthBuff;
        OnHealthChanged.Invoke(currentHealth);
    }

    public void Attack(int damage, string target, HashSet<BuffTag> buffTags)
    {
        OnAttack.Invoke(target, buffTags);
    }

    public void Heal(int healAmount)
    {
        // remainingDamage is the heal capped at the missing health: with max 100, current 90 and a
        // heal of 25 it is 10, so OnHeal receives 25 and OnGainHealth receives 10.
        var remainingDamage = Math.Min(healAmount, CurrentMaxHealth - currentHealth);

        currentHealth += remainingDamage;

        OnHeal.Invoke(healAmount);
        OnGainHealth.Invoke(remainingDamage);
        OnHealthChanged.Invoke(currentHealth);
    }

    /// <summary>
    /// Take damage
    /// </summary>
    public void TakeDamage(PlayerActionTakeDamage damage)
    {
        // The full Damage is subtracted without clamping, so currentHealth can drop below zero.
        currentHealth -= damage.Damage;

        OnTakeDamage.Invoke(damage);
        OnHealthChanged.Invoke(currentHealth);
    }

    public void UseItem(ItemUseAction useItemAction)
    {
        OnUseItem.Invoke(useItemAction);
    }

    public void SetAbilityLoadout(AbilityVisual abilityVisual)
    {
        abilityLoadout = abilityVisual;
    }

    public void Reset()
    {
        // Restores the construction values and re-enables by assigning the field directly, so
        // OnEnabled is not raised.
        CurrentMaxHealth = MaxHealth;
        currentHealth = StartingHealth;
        OnHealthChanged.Invoke(currentHealth);
        isEnabled = true;
    }

    public void Cast()
    {
    }

    public void SetEnabled(bool isEnabled)
    {
        // Repeated calls with the same value raise nothing.
        if (this.isEnabled == isEnabled)
        {
            return;
        }
        
        this.isEnabled = isEnabled;
        OnEnabled.Invoke(isEnabled);
    }

    public static CommandPlayback.Lane GetLaneForPlayer(string playerId)
    {
        // Returns None when no visual is registered for playerId.
        if (!PlayerEntityState.PlayerVisualEntities.TryGetValue(playerId, out var playerEntityVisual))
        {
            return CommandPlayback.Lane.None;
        }

        return playerEntityVisual.AnimationLane;
    }
}
