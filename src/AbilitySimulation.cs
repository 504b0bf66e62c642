using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runtime state of one ability asset. A cast spends the ability's mana and applies its effects as
/// a board move, at once or on the gem the player picks; activation applies the effects without
/// mana, for turn-based and passive abilities.
/// </summary>
public class AbilitySimulation
{
    private readonly AbilityScriptableObject abilityScript;

    private readonly List<BaseEffectScriptable> effectScriptable = new List<BaseEffectScriptable>();

    private readonly List<AbilityBuff> abilityBuffs = new List<AbilityBuff>();

    private bool isCasting;

    private bool isEnabled = true;

    private int noOfTimesCast;

    public string Guid { get; }

    public AbilityScriptableObject AbilityScript => abilityScript;

    public ManaScriptableObject ManaScript => abilityScript.Mana;

    public int Cost => abilityScript.Cost;

    public bool IsEnabled => isEnabled;

    public bool IsCasting => isCasting;

    public int NoOfTimesCast => noOfTimesCast;

    public UnityEventBool OnEnabledChanged { get; } = new UnityEventBool();
    public UnityEventBool OnRequestTargetChanged { get; } = new UnityEventBool();

    /// <summary>
    /// The level of the player that owns this ability, or the asset's level when no player does.
    /// </summary>
    private int Level => PlayerEntityState.PlayerEntities.Values.FirstOrDefault(entity =>
        entity.AbilityLoadout == this ||
        entity.Abilities.Any(playerAbility => playerAbility.Ability == this))?.Level ?? abilityScript.Level;

    public AbilitySimulation(string guid, AbilityScriptableObject abilityScript)
    {
        Guid = guid;
        this.abilityScript = abilityScript;
        if (abilityScript.EffectScriptable != null)
        {
            // A separate copy, so edits to this list do not change the asset's list.
            effectScriptable = new List<BaseEffectScriptable>(abilityScript.EffectScriptable);
        }
    }

    public bool HasManaToCast()
    {
        var manaSimulation = Boot.Instance.GameStore.GetManaSimulation(ManaScript);
        return manaSimulation != null && manaSimulation.Mana >= Cost;
    }

    public void AddAbilityBuff(AbilityBuff abilityBuff)
    {
        abilityBuffs.Add(abilityBuff);
    }

    private EffectModifiers CalculateModifiers()
    {
        var modifiers = new EffectModifiers();
        foreach (var abilityBuff in abilityBuffs)
        {
            abilityBuff.ApplyBuff(this, modifiers);
        }

        return modifiers;
    }

    /// <summary>
    /// A targeted ability waits for the pick; the others apply at once.
    /// </summary>
    public void Cast()
    {
        isCasting = true;
        if (DoesEffectRequireTarget(out string targetSelectionText))
        {
            Boot.Instance.TargetingSystem.GemSelectedEvent.Event.AddListener(OnGemSelected);
            Boot.Instance.TargetingSystem.RequestGemSelection.Raise(targetSelectionText);
            OnRequestTargetChanged.Invoke(true);
        }
        else
        {
            ApplyEffects(null);
        }
    }

    /// <summary>
    /// Drops a cast that waits for a target, and takes the board out of its targeting state.
    /// </summary>
    public void CancelCast()
    {
        if (!isCasting)
        {
            return;
        }

        isCasting = false;
        Boot.Instance.TargetingSystem.GemSelectedEvent.Event.RemoveListener(OnGemSelected);
        Boot.Instance.TargetingSystem.CancelGemSelection.Raise();
        OnRequestTargetChanged.Invoke(false);
        Boot.Instance.GameStore.board.CancelCast();
    }

    /// <summary>
    /// The mana is spent inside the move, before the effects, so the cost shows with the cast.
    /// </summary>
    private void ApplyEffects(Vector2Int? targetPosition)
    {
        Boot.Instance.GameStore.board.MakeMove(() =>
        {
            var manaSimulation = Boot.Instance.GameStore.GetManaSimulation(ManaScript);
            Dispatcher.Dispatch(Boot.Instance.GameStore.manaSimulationState, new ManaActionUpdate
            {
                Id = manaSimulation.Id,
                Mana = manaSimulation.Mana - Cost
            });

            var modifiers = CalculateModifiers();
            Dispatcher.Dispatch(Boot.Instance.GameStore.abilitySimulationState, new AbilityActionCastModifiers
            {
                Id = Guid,
                BuffTags = modifiers.BuffTags
            });

            var level = Level;
            foreach (var effect in effectScriptable)
            {
                if (targetPosition.HasValue)
                {
                    effect.ApplyAbilityEffect(targetPosition.Value, level, modifiers);
                }
                else
                {
                    effect.ApplyAbilityEffect(level, modifiers);
                }
            }

            noOfTimesCast++;
            isCasting = false;
        }, abilityScript.ConsumesTurn);
    }

    /// <summary>
    /// Applies the effects without spending mana, for abilities fired by their turn counter or as
    /// passives.
    /// </summary>
    public void Activate(int level)
    {
        var modifiers = CalculateModifiers();
        foreach (var effect in effectScriptable)
        {
            effect.ApplyAbilityEffect(level, modifiers);
        }

        noOfTimesCast++;
    }

    public void ActivatePerMoveEffects()
    {
        var level = Level;
        foreach (var effect in abilityScript.EffectPerMoveScripts)
        {
            effect.ApplyAbilityEffect(level);
        }
    }

    /// <summary>
    /// The first effect needing a target supplies the prompt.
    /// </summary>
    public bool DoesEffectRequireTarget(out string targetSelectionText)
    {
        var targetedEffect = effectScriptable.FirstOrDefault(effect => effect.RequiresTarget());
        targetSelectionText = (targetedEffect as TargetedEffect)?.TargetSelectionText ?? "";
        return targetedEffect != null;
    }

    /// <summary>
    /// Every effect must accept the position.
    /// </summary>
    private bool IsValidTarget(Vector2Int position)
    {
        return effectScriptable.All(effect => effect.IsValidTarget(position));
    }

    public List<Vector2Int> GetValidPositions()
    {
        var positions = new List<Vector2Int>();
        var board = Boot.Instance.GameStore.board;
        for (var x = 0; x < board.Width; x++)
        {
            for (var y = 0; y < board.Height; y++)
            {
                var position = new Vector2Int(x, y);
                if (IsValidTarget(position))
                {
                    positions.Add(position);
                }
            }
        }

        return positions;
    }

    /// <summary>
    /// An invalid pick asks again and keeps listening.
    /// </summary>
    private void OnGemSelected(Vector2Int position)
    {
        if (IsValidTarget(position))
        {
            Boot.Instance.TargetingSystem.GemSelectedEvent.Event.RemoveListener(OnGemSelected);
            ApplyEffects(position);
            OnRequestTargetChanged.Invoke(false);
        }
        else
        {
            DoesEffectRequireTarget(out string targetSelectionText);
            Boot.Instance.TargetingSystem.RequestGemSelection.Raise(targetSelectionText);
        }
    }

    /// <summary>
    /// Listeners are only notified on an actual change.
    /// </summary>
    public void SetEnabled(bool isEnabled)
    {
        if (this.isEnabled != isEnabled)
        {
            this.isEnabled = isEnabled;
            OnEnabledChanged.Invoke(isEnabled);
        }
    }
}
