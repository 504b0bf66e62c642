/*
 * Relays one PlayerEntityVisual to scene objects through a ScriptableObject asset, so scene
 * objects can bind to the asset while the entity behind it is swapped. SetReference stores the
 * entity, force-notifies the Reference reactive property and re-subscribes each forwarded event,
 * replacing earlier subscriptions. The read-only properties pass through to the entity and fall
 * back to defaults when none is set: 0, 1 for Level, the None lane, null, or an empty list.
 * OnDisable drops the forwarding subscriptions, and only a later SetReference restores them.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A scriptable object that is injected to scene object so the visuals can
/// receive updates to a specific player entity
/// </summary>
[CreateAssetMenu(menuName = "Player/PlayerVisual")]
public class PlayerVisual : ScriptableObject
{
    /// <summary>
    /// Reactive holder of the current entity; subscribers are notified on every SetReference and
    /// OnEnable, even when the value is unchanged.
    /// </summary>
    [ShowInInspector]
    readonly ReactiveProperty<PlayerEntityVisual> reference = new ReactiveProperty<PlayerEntityVisual>();
    public IReadOnlyReactiveProperty<PlayerEntityVisual> Reference => reference;
    
    PlayerEntityVisual playerReference;

    #region SurfacedAPI
    
    public UnityEventAttack OnAttack { get; } = new UnityEventAttack();
    public UnityEventInt OnGainHealth { get; } = new UnityEventInt();
    public UnityEventInt OnHeal { get; } = new UnityEventInt();
    public UnityEventDamage OnTakeDamage { get; } = new UnityEventDamage();
    public UnityEventInt OnHealthChanged { get; } = new UnityEventInt();
    public UnityEventInt OnLevelChanged { get; } = new UnityEventInt();
    public UnityEvent OnPlayerAbilitiesChanged { get; } = new UnityEvent();

    #endregion

    public int StartingHealth => playerReference?.StartingHealth ?? 0;
    public int MaxHealth => playerReference?.MaxHealth ?? 0;
    /// <summary>
    /// Returns a fresh empty list on each call when no entity is set, so anything added to it is
    /// not kept.
    /// </summary>
    public IList<PlayerAbilityVisual> Abilities => playerReference?.Abilities ?? new List<PlayerAbilityVisual>();
    public IMatchEffectsObject GemMatchEffects => playerReference?.GemMatchEffects;
    public GameObject CharacterPrefab => playerReference?.CharacterPrefab;
    public string PlayerName => playerReference?.PlayerName;
    public string PlayerDescription => playerReference?.PlayerDescription;
    public int CurrentHealth => playerReference?.CurrentHealth ?? 0;
    public int CurrentMaxHealth => playerReference?.CurrentMaxHealth ?? 0;
    public int BonusDamage => playerReference?.BonusDamage ?? 0;
    public CommandPlayback.Lane AnimationLane => playerReference?.AnimationLane ?? CommandPlayback.Lane.None;

    public int Level
    {
        // Defaults to 1 when there is no entity, and the setter is ignored in that case; otherwise
        // it goes through the entity's setter, which raises OnLevelChanged only on change.
        get => playerReference?.Level ?? 1;
        set
        {
            if (playerReference != null)
            {
                playerReference.Level = value;
            }
        }
    }

    /// <summary>
    /// Reads the mana from the PlayerObject's abilityLoadout field, not from the AbilityLoadout set
    /// on the entity visual.
    /// </summary>
    public ManaScriptableObject ManaType => playerReference?.PlayerObject.abilityLoadout?.Mana;

    public string PlayerId => playerReference?.PlayerId;
    public AbilityVisual AbilityLoadout => playerReference?.AbilityLoadout;

    public void Reset()
    {
        // Force-notify so listeners re-read the entity even when the same instance is assigned
        // again.
        reference.SetValueAndForceNotify(playerReference);
    }

    public void OnEnable()
    {
        Reset();
    }

    readonly CompositeDisposable composite = new CompositeDisposable();
    
    /// <summary>
    /// Expects playerReference to be non-null because it subscribes to that entity's events;
    /// clearing first keeps each event forwarded only once.
    /// </summary>
    void RegisterListeners()
    {
        composite.Clear();
        
        playerReference.OnAttack.AsObservable()
            .Subscribe(pair =>
            {
                OnAttack.Invoke(pair.Item1, pair.Item2);
            })
            .AddTo(composite);

        playerReference.OnHeal.AsObservable()
            .Subscribe(OnHeal.Invoke)
            .AddTo(composite);
        
        playerReference.OnGainHealth.AsObservable()
            .Subscribe(OnGainHealth.Invoke)
            .AddTo(composite);

        playerReference.OnTakeDamage.AsObservable()
            .Subscribe(OnTakeDamage.Invoke)
            .AddTo(composite);

        playerReference.OnHealthChanged.AsObservable()
            .Subscribe(OnHealthChanged.Invoke)
            .AddTo(composite);

        playerReference.OnLevelChanged.AsObservable()
            .Subscribe(OnLevelChanged.Invoke)
            .AddTo(composite);

        playerReference.OnPlayerAbilitiesChanged.AsObservable()
            .Subscribe(_ => OnPlayerAbilitiesChanged.Invoke())
            .AddTo(composite);
    }

    void OnDisable()
    {
        composite.Clear();
    }

    public void SetReference(PlayerEntityVisual player)
    {
        playerReference = player;
        Reset();
        RegisterListeners();
    }
}
