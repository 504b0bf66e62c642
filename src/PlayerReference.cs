using System.Collections.Generic;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

/// <summary>
/// A scriptable object that is injected to scene objects and effects so they can reach a specific
/// player entity (the player, a pet slot or the enemy).
/// </summary>
[CreateAssetMenu(menuName = "Player/PlayerReference")]
public class PlayerReference : ScriptableObject
{
    /// <summary>
    /// Holds the current entity, null when the slot is empty. Subscribers to Reference are notified
    /// each time it is set.
    /// </summary>
    [ShowInInspector]
    readonly ReactiveProperty<PlayerEntity> reference = new ReactiveProperty<PlayerEntity>();
    public IReadOnlyReactiveProperty<PlayerEntity> Reference => reference;

    PlayerEntity playerReference;

    public UnityEventInt OnLevelChanged { get; } = new UnityEventInt();

    /// <summary>
    /// With no reference, the getters fall back: numbers to 0, Level to 1, objects to null, and
    /// lists to a new empty list on each call.
    /// </summary>
    public string PlayerEntityId => playerReference?.PlayerId;
    public int MaxHealth => playerReference?.MaxHealth ?? 0;
    public int CurrentMaxHealth => playerReference?.CurrentMaxHealth ?? 0;
    public int CurrentHealth => playerReference?.CurrentHealth ?? 0;
    public int Shield => playerReference?.Shield ?? 0;
    public bool DoesShieldAbsorbFinalDamage => playerReference?.DoesShieldAbsorbFinalDamage ?? false;
    public int BonusDamage => playerReference?.BonusDamage ?? 0;
    public int BonusHeal => playerReference?.BonusHeal ?? 0;
    public int Level => playerReference?.Level ?? 1;
    public GameObject CharacterPrefab => playerReference?.CharacterPrefab;
    public IMatchEffectsObject GemMatchEffects => playerReference?.GemMatchEffects;
    public AbilitySimulation AbilityLoadout => playerReference?.AbilityLoadout;
    public ManaScriptableObject ManaType => playerReference?.PlayerObject.abilityLoadout?.Mana;
    public IList<PlayerAbility> Abilities => playerReference?.Abilities ?? new List<PlayerAbility>();
    public IList<Trait> Traits => playerReference?.Traits ?? new List<Trait>();
    public IList<Trait> BaseTraits => playerReference?.BaseTraits ?? new List<Trait>();
    public List<GemBuff> GemBuffs => playerReference?.GemBuffs ?? new List<GemBuff>();
    public List<BuffGemMatch> GemMatchBuffs => playerReference?.GemMatchBuffs ?? new List<BuffGemMatch>();

    readonly CompositeDisposable composite = new CompositeDisposable();

    /// <summary>
    /// Puts the entity back to the start of a battle, then notifies even when the reference is
    /// unchanged, so subscribers refresh.
    /// </summary>
    public void Reset()
    {
        playerReference?.Reset();
        reference.SetValueAndForceNotify(playerReference);
    }

    void RegisterListeners()
    {
        // Drops forwarding from a previous entity, so only the current one drives these events.
        composite.Clear();

        playerReference?.OnLevelChanged.AsObservable()
            .Subscribe(OnLevelChanged.Invoke)
            .AddTo(composite);
    }

    void OnDisable()
    {
        composite.Clear();
    }

    /// <summary>
    /// null empties the slot.
    /// </summary>
    public void SetReference(PlayerEntity player)
    {
        playerReference = player;
        reference.SetValueAndForceNotify(playerReference);
        RegisterListeners();
    }
}
