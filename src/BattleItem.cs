/*
 * Turns a list of item effects into one cast that either applies at once or first asks the
 * targeting system for a gem. Cast checks whether any effect needs a target. If one does, Cast
 * subscribes OnGemSelected and raises a selection request; otherwise it applies the effects
 * directly. Effects run inside a board move, and isCasting stays true until that move's callback
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BattleItem
{
    private readonly List<BaseEffectScriptable> effectScriptable;
    private bool isCasting;

    /// <summary>
    /// Level passed to every effect, so items always apply at level 1.
    /// </summary>
    private const int ItemLevel = 1;

    private string itemId;
    private PlayerReference sourcePlayer;
    private PlayerReference targetPlayer;
    private Action onCast;

    public string ItemId { get { return itemId; } }
    public PlayerReference SourcePlayer { get { return sourcePlayer; } }
    public PlayerReference TargetPlayer { get { return targetPlayer; } }
    public bool IsCasting { get { return isCasting; } }

    public BattleItem(string itemId, ItemEffectComponent itemEffectComponent, Action onCast = null)
    {
        // Copies the effect list, so later changes to the component's list do not affect this
        // item.
        effectScriptable = new List<BaseEffectScriptable>(itemEffectComponent.ItemEffects);
        this.onCast = onCast;
        this.itemId = itemId;
        this.sourcePlayer = itemEffectComponent.SourcePlayer;
        this.targetPlayer = itemEffectComponent.TargetPlayer;
    }

    public void Cast()
    {
        isCasting = true;
        if (DoesEffectRequireTarget(out string targetSelectionText))
        {
            Boot.Instance.TargetingSystem.GemSelectedEvent.Event.AddListener(OnGemSelected);
            Boot.Instance.TargetingSystem.RequestGemSelection.Raise(targetSelectionText);
        }
        else
        { 
            ApplyEffects();
        }
    }

    public void CancelCast()
    {
        // Only an item that is still casting raises the cancel and unsubscribes. Once the board
        // move's callback has cleared isCasting, this does nothing.
        if (isCasting)
        {
            Boot.Instance.TargetingSystem.CancelGemSelection.Raise();
            Boot.Instance.TargetingSystem.GemSelectedEvent.Event.RemoveListener(OnGemSelected);
            isCasting = false;
        }
    }

    private void ApplyEffects()
    {
        // Effects run in list order inside the board move, then onCast fires and isCasting clears.
        // IsCasting therefore reads true until the move's callback runs.
        Boot.Instance.GameStore.board.MakeMove(() => {
            foreach (var effect in effectScriptable)
            {
                effect.ApplyAbilityEffect(ItemLevel);
            }

            onCast?.Invoke();
            isCasting = false;
        });
    }

    private void ApplyEffects(Vector2Int targetPosition)
    {
        Boot.Instance.GameStore.board.MakeMove(() => {
            foreach (var effect in effectScriptable)
            {
                effect.ApplyAbilityEffect(targetPosition, ItemLevel);
            }
            
            onCast?.Invoke();
            isCasting = false;
        });
    }

    public bool DoesEffectRequireTarget(out string targetSelectionText)
    {
        // The first effect reporting RequiresTarget decides. Its text is null if that effect is
        // not a TargetedEffect, and it stays empty when no effect needs a target.
        targetSelectionText = "";
        bool requiresTarget = false;
        foreach (var effectScript in effectScriptable)
        {
            if (effectScript.RequiresTarget())
            {
                requiresTarget = true;

                targetSelectionText = (effectScript as TargetedEffect)?.TargetSelectionText;
                break;
            }
        }
        return requiresTarget;
    }

    private bool IsValidTarget(Vector2Int position)
    {
        bool isValid = true;
        foreach (var effectScript in effectScriptable)
        {
            // Every effect is asked, with no short-circuit, and all must accept. An empty list
            // accepts any position.
            isValid &= effectScript.IsValidTarget(position);
        }
        return isValid;
    }

    private void OnGemSelected(Vector2Int position)
    {
        if (IsValidTarget(position))
        {
            ApplyEffects(position);
            Boot.Instance.TargetingSystem.GemSelectedEvent.Event.RemoveListener(OnGemSelected);
        }
        else
        {
            // An invalid pick keeps the listener attached and asks again with the same prompt. The
            // cast then waits until a valid gem is chosen or CancelCast runs.
            DoesEffectRequireTarget(out string targetSelectionText);
            Boot.Instance.TargetingSystem.RequestGemSelection.Raise(targetSelectionText);
        }
    }
}
