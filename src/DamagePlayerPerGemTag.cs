/*
 * Damages one player in proportion to how many board cells hold gems carrying any of the listed
 * tags. ApplyEffect scans the whole board once per tag and scales damagePerGem by the match count.
 * It adds the flat modifiers and the attacker's bonus, dispatches a shield action when the player
 * has shield, and always dispatches a take-damage action. The take-damage action carries every
 * matched position and the ChargeUp buff tag. Neither action names a gem script or tag.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class DamagePlayerPerGemTag : NonTargetedEffect
{
    [SerializeField]
    private ProgressionValueFloat damagePerGem = new ProgressionValueFloat();

    [NotNull]
    [UnityEngine.SerializeField]
    private List<GemTag> gemTags = new List<GemTag>();
    [NotNull] [UnityEngine.SerializeField] private PlayerReference player;
    [SerializeField] private PlayerReference fromPlayer;

    [SerializeField]
    private GameObject projectilePrefab;
    
    public PlayerReference Player => player;
    
    public PlayerReference FromPlayer => fromPlayer;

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
    
    /// <summary>
    /// Shows the per-gem damage for the level, independent of the board.
    /// </summary>
    public override float? GetEffectDescriptionValue(int level) => damagePerGem.GetValue(level);

    private void ApplyEffect(int level, Vector2Int? position, EffectModifiers modifiers = null)
    {
        var gemPositions = new List<Vector2Int>();
        // A gem that carries two of the listed tags matches in both passes, so its cell is counted
        // twice.
        foreach (var gemTag in gemTags)
        {
            var gameBoard = Boot.Instance.GameStore.BoardConfig;
            for (var x = 0; x < gameBoard.Width; x++)
            {
                for (var y = 0; y < gameBoard.Height; y++)
                {
                    // Empty cells yield null, and ?? false skips them.
                    if (Boot.Instance.GameStore.gemSimulationState[x, y]?.GemTags.Contains(gemTag) ?? false)
                    {
                        gemPositions.Add(new Vector2Int(x, y));
                    }
                }
            }
        }

        float flatDamageModifier = modifiers?.DamageModifier ?? 0;
        if (fromPlayer)
        {
            flatDamageModifier += fromPlayer.BonusDamage;
        }

        // Example: 1.5 per gem, 3 matches and flat 0 give (int)4.5 = 4.
        int damage = (int) (damagePerGem.GetValue(level) * gemPositions.Count + flatDamageModifier);

        if (player.Shield > 0)
        {
            int initialDamage = damage;

            // A shield of 6 against damage 4 leaves shield 2 and restDamage 0, so the take-damage
            // action then carries 0.
            int shield = Math.Max(0, player.Shield - damage);

            int restDamage = Math.Max(0, -(player.Shield - damage));
            var simulations = Dispatcher.Dispatch<PlayerEntity, PlayerAction>(
                Boot.Instance.GameStore.playerEntityState,
                new PlayerActionTakeShieldDamage
                {
                    Id = player.PlayerEntityId,
                    GemScript = null,
                    ShieldDamage = initialDamage,
                    Shield = shield,
                    AttackingPlayerId = fromPlayer?.PlayerEntityId,
                    Position = position,
                    Tag = null,
                    BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>()
                }
            );
            // Any overflow is dropped when the player's shield absorbs final damage.
            damage = player.DoesShieldAbsorbFinalDamage ? 0 : restDamage;
        }

        // When modifiers supply a set, ChargeUp is added to that same set.
        var set = modifiers?.BuffTags ?? new HashSet<BuffTag>();
        set.Add(BuffTag.ChargeUp);
        
        // The caller's position is not sent here; the matched positions take its place.
        var simulations1 = Dispatcher.Dispatch<PlayerEntity, PlayerAction>(
            Boot.Instance.GameStore.playerEntityState,
            new PlayerActionTakeDamage
            {
                Id = player.PlayerEntityId,
                GemScript = null,
                Damage = damage,
                AttackingPlayerId = fromPlayer?.PlayerEntityId,
                Position = gemPositions,
                Tag = null,
                BuffTags = set,
                ProjectilePrefab = projectilePrefab
            }
        );
    }
}
