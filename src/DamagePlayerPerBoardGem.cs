/*
 * Damages one player in proportion to how many board cells hold any of the listed gem types.
 * ApplyEffect collects those positions through GetPositionsForGem and scales damagePerGem by their
 * count. It adds the flat modifiers and the attacker's bonus, applies the multiplier, and splits
 * the result between a shield action and a take-damage action. The take-damage action carries
 * every matched position and the ChargeUp buff tag, and names the first listed gem as its gem
 * script.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using SRF;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class DamagePlayerPerBoardGem : NonTargetedEffect
{
    [SerializeField]
    private ProgressionValueFloat damagePerGem = new ProgressionValueFloat();

    [NotNull]
    [UnityEngine.SerializeField]
    private List<GemScriptableObject> gemList = new List<GemScriptableObject>();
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
    /// Shows the per-gem damage for the level, not a board-dependent total.
    /// </summary>
    public override float? GetEffectDescriptionValue(int level) => damagePerGem.GetValue(level);

    /// <summary>
    /// Scans every cell of the board config and matches each cell's gem script with ==; the
    /// null-conditional skips empty cells.
    /// </summary>
    private List<Vector2Int> GetPositionsForGem(GemScriptableObject gem)
    {
        List<Vector2Int> gemPositions = new List<Vector2Int>();
        var config = Boot.Instance.GameStore.BoardConfig;
        for (int x = 0; x < config.Width; x++)
        {
            for (int y = 0; y < config.Height; y++)
            {
                var simulation = Boot.Instance.GameStore.gemSimulationState[x, y];
                if (simulation?.GemScript == gem)
                {
                    gemPositions.Add(new Vector2Int(x, y));
                }
            }
        }

        return gemPositions;
    }

    private void ApplyEffect(int level, Vector2Int? position, EffectModifiers modifiers = null)
    {
        var gemPositions = new List<Vector2Int>();
        // A gem listed twice has its cells counted twice.
        foreach (var gem in gemList)
        {
            gemPositions.AddRange(GetPositionsForGem(gem));
        }

        float flatDamageModifier = modifiers?.DamageModifier ?? 0;
        if (fromPlayer)
        {
            flatDamageModifier += fromPlayer.BonusDamage;
        }

        int multiplier = modifiers?.Multiplier ?? 1;
        // Example: 0.5 per gem, 7 matches and flat 1 give (int)4.5 = 4, then times the multiplier.
        int damage = (int) (damagePerGem.GetValue(level) * gemPositions.Count + flatDamageModifier) * multiplier;

        if (player.Shield > 0)
        {
            int initialDamage = damage;

            // A shield of 3 against damage 4 leaves shield 0 and restDamage 1, which is dropped
            // when the shield absorbs final damage.
            int shield = Math.Max(0, player.Shield - damage);

            int restDamage = Math.Max(0, -(player.Shield - damage));
            var simulations = Dispatcher.Dispatch<PlayerEntity, PlayerAction>(
                Boot.Instance.GameStore.playerEntityState,
                new PlayerActionTakeShieldDamage
                {
                    Id = player.PlayerEntityId,
                    GemScript = gemList[0].Guid,
                    ShieldDamage = initialDamage,
                    Shield = shield,
                    AttackingPlayerId = fromPlayer?.PlayerEntityId,
                    Position = position,
                    Tag = null,
                    BuffTags = modifiers?.BuffTags ?? new HashSet<BuffTag>()
                }
            );

            damage = player.DoesShieldAbsorbFinalDamage ? 0 : restDamage;
        }
        
        // When modifiers supply a set, ChargeUp is added to that same set; otherwise a new set is
        // used.
        var set = modifiers?.BuffTags ?? new HashSet<BuffTag>();
        set.Add(BuffTag.ChargeUp);
        
        // Sent even when damage is zero, carrying all matched positions rather than the caller's
        // position.
        var simulations1 = Dispatcher.Dispatch<PlayerEntity, PlayerAction>(
            Boot.Instance.GameStore.playerEntityState,
            new PlayerActionTakeDamage
            {
                Id = player.PlayerEntityId,
                GemScript = gemList[0].Guid,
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
