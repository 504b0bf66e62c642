/*
 * Keeps a static table of trigger effects, each bound to the player entity it was created for, and
 * fires them as actions pass through TryTriggerEffect. A trigger that matches an action does not
 * run directly. Instead, TryTrigger dispatches a TriggerActionTrigger carrying its id and the
 * action, and ProcessAction routes that back to Trigger, so firing goes through the same
 * dispatcher as the other trigger actions. Remove and trigger actions ignore unknown ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class TriggerSimulation {

    [ShowInInspector] readonly BaseTriggerEffect triggerEffect;
    private readonly string id;
    private readonly PlayerEntity triggeredPlayer;
    public string Id => id;

    public TriggerSimulation(string id, BaseTriggerEffect triggerEffect, PlayerEntity triggeredPlayer) {
        this.id = id;
        this.triggerEffect = triggerEffect;
        this.triggeredPlayer = triggeredPlayer;
    }

    /// <summary>
    /// Returns whether the effect matched, so that TryTriggerEffect can report that some trigger
    /// fired.
    /// </summary>
    public bool TryTrigger(IAction action) {
        if (triggerEffect.WillTrigger(action)) {
            Dispatcher.Dispatch(Singleton<Boot>.Instance.GameStore.triggerSimulationState, new TriggerActionTrigger { Id = id, Action = action });
            return true;
        }

        return false;
    }

    public void Trigger(IAction action) {
        // The level is read from the entity at firing time, so a level change after creation is
        // used.
        triggerEffect.Trigger(action, triggeredPlayer.Level);
    }
}

[Serializable]
public class TriggerSimulationState : IState<IEnumerable<TriggerSimulation>, TriggerSimulation, TriggerAction> {

    /// <summary>
    /// Static, so every instance and ClearTriggers share one table keyed by generated trigger id.
    /// </summary>
    [ShowInInspector] public static Dictionary<string, TriggerSimulation> Triggers = new();

    private static IEnumerable<TriggerSimulation> TriggerActionCreate(TriggerActionCreate triggerActionCreate) {
        var playerEntity = PlayerEntityState.PlayerEntities[triggerActionCreate.PlayerId];
        // The trigger's id is a new GUID. The player id must already be in
        // PlayerEntityState.PlayerEntities, or the indexer throws.
        var triggerSimulation = new TriggerSimulation(Guid.NewGuid().ToString(), triggerActionCreate.TriggerEffect, playerEntity);
        Triggers.Add(triggerSimulation.Id, triggerSimulation);
        return new[] {triggerSimulation};
    }

    private static IEnumerable<TriggerSimulation> TriggerActionRemove(TriggerActionRemove triggerActionRemove) {
        // An unknown id returns an empty sequence instead of throwing, as in TriggerActionTrigger.
        if (Triggers.TryGetValue(triggerActionRemove.Id, out var triggerSimulation)) {
            Triggers.Remove(triggerActionRemove.Id);
            return new[] {triggerSimulation};
        }

        return Enumerable.Empty<TriggerSimulation>();
    }

    private static IEnumerable<TriggerSimulation> TriggerActionTrigger(TriggerActionTrigger triggerActionTrigger) {
        if (Triggers.TryGetValue(triggerActionTrigger.Id, out var triggerSimulation)) {
            triggerSimulation.Trigger(triggerActionTrigger.Action);
            return new[] { triggerSimulation };
        }

        return Enumerable.Empty<TriggerSimulation>();
    }


    public IEnumerable<TriggerSimulation> ProcessAction(TriggerAction action) {
        switch (action) {
            
            case TriggerActionCreate triggerActionCreate:
                return TriggerActionCreate(triggerActionCreate);
            
            case TriggerActionRemove triggerActionRemove:
                return TriggerActionRemove(triggerActionRemove);
                
            case TriggerActionTrigger triggerActionTrigger:
                return TriggerActionTrigger(triggerActionTrigger);
                
            default: return Enumerable.Empty<TriggerSimulation>();
        }
    }
    
    public IEnumerable<TriggerSimulation> ProcessAnyAction(IAction action) {
        if (action is not TriggerAction triggerAction) return Enumerable.Empty<TriggerSimulation>();
        return ProcessAction(triggerAction);
    }

    public bool CanProcessAction(IAction action) {
        return action is GemAction;
    }
    
    public static bool TryTriggerEffect(IAction action) {
        bool triggered = false;
        // Every trigger is tried, even after one has fired. With three triggers where only the
        // second matches, all three are checked and the result is true.
        foreach (var (_, triggerSimulation) in Triggers) {
            if (triggerSimulation.TryTrigger(action)) {
                triggered = true;
            }
        }

        return triggered;
    }

    public static void ClearTriggers() {
        Triggers.Clear();
    }
}
