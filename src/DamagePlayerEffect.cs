/*
 * Deals level-scaled damage to one player, routing it through the shield first. Initialize
 * optionally tags the source gem and remembers it, so later actions can carry its script id.
 * Without Initialize, gem is null and the actions carry no script id. Every overload funnels into
 * ApplyEffect. It builds damage from effectPower, the flat and multiplier modifiers and the
 * attacker's bonus. It then dispatches a shield action when the player has shield, and a
 * take-damage action for whatever remains.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class DamagePlayerEffect : NonTargetedEffect
{
    [NotNull]
    [SerializeField]
    [HideReferenceObjectPicker]
    private ProgressionValueFloat effectPower = new ProgressionValueFloat();

    [NotNull][UnityEngine.SerializeField] private PlayerReference player;
    
    [SerializeField] private PlayerReference fromPlayer;

    private IGemSimulation gem;
    
    [SerializeField] private GemTag? gemTag;

    [SerializeField]
    private GameObject projectilePrefab;
    
    [NotNull]
    public PlayerReference Player => player;
    
    public PlayerReference FromPlayer => fromPlayer;
    
    public ProgressionValueFloat EffectPower => effectPower;

    /// <summary>
    /// Adds gemTag to the gem only when one is configured; the gem is stored either way.
    /// </summary>
    public override void Initialize(IGemSimulation gemSimulation, int level)
    {
        if (gemTag != null)
        {
            var simulations = Dispatcher.Dispatch<IGemSimulation, GemAction>(
                Boot.Instance.GameStore.gemSimulationState,
                new GemActionAddTag
                {
                    Id = gemSimulation.Id,
                    GemTag = gemTag.Value,
                }
            );
        }
        gem = gemSimulation;
    }

    public override void ApplyAbilityEffect(int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level, null, modifiers);
    }

    public override void ApplyAbilityEffect(Vector2Int position, int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level, position, modifiers);
    }

    public override void ApplyAbilityEffect(IGemSimulation gemSimulation, int level, EffectModifiers modifiers = null)
    {
        ApplyEffect(level, gemSimulation.Position, modifiers);
    }

    public override void ApplyPositionEffect(Vector2Int position, int level)
    {
        ApplyEffect(level, position);
    }

    private void ApplyEffect(int level, Vector2Int? position, EffectModifiers modifiers = null)
    {
        float flatDamageModifier = modifiers?.DamageModifier ?? 0;
        // The bool conversion of fromPlayer gates the attacker bonus, so an unset attacker adds
        // nothing.
        if (fromPlayer)
        {
            flatDamageModifier += fromPlayer.BonusDamage;
        }
        
        int multiplier = modifiers?.Multiplier ?? 1;
        // The cast truncates before the multiplier applies: power 2.7, flat 1 and multiplier 2
        // give (int)3.7 = 3, then 6.
        int damage = (int) (effectPower.GetValue(level) + flatDamageModifier) * multiplier;
        if (player.Shield > 0)
        {
            int initialDamage = damage;

            // A shield of 5 against damage 8 leaves shield 0 and restDamage 3. A shield of 10
            // against damage 8 leaves shield 2 and restDamage 0.
            int shield = Math.Max(0, player.Shield - damage);

            int restDamage = Math.Max(0, -(player.Shield - damage));
            // The shield action reports the full pre-shield damage and the new shield value
            // computed here.
            var simulations = Dispatcher.Dispatch<PlayerEntity, PlayerAction>(
                Boot.Instance.GameStore.playerEntityState,
                new PlayerActionTakeShieldDamage
                {
                    Id = player.PlayerEntityId,
                    GemScript = gem?.GemScript.Guid,
                    ShieldDamage = initialDamage,
                    Shield = shield,
                    AttackingPlayerId = fromPlayer?.PlayerEntityId,
                    Position = position,
                    Tag = gemTag,
                    BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>()
                }
            );

            // When the player's shield absorbs final damage, any overflow is dropped.
            damage = player.DoesShieldAbsorbFinalDamage ? 0 : restDamage;
        }

        // Zero remaining damage sends no take-damage action.
        if (damage != 0)
        {
            var simulations = Dispatcher.Dispatch<PlayerEntity, PlayerAction>(
                Boot.Instance.GameStore.playerEntityState,
                new PlayerActionTakeDamage
                {
                    Id = player.PlayerEntityId,
                    GemScript = gem?.GemScript.Guid,
                    Damage = damage,
                    AttackingPlayerId = fromPlayer?.PlayerEntityId,
                    Position = position != null ? new List<Vector2Int>{position.Value} : null,
                    Tag = gemTag,
                    BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>(),
                    ProjectilePrefab = projectilePrefab
                }
            );
        }
    }
}
