/*
 * Applies ability actions to a dictionary of ability simulations keyed by Guid. ProcessAction
 * picks a handler by the action's runtime type. Each handler changes the dictionary or one entry
 * and returns the simulations it touched, and any other AbilityAction type returns an empty
 * sequence. ProcessAnyAction and CanProcessAction let a caller offer any IAction and filter out
 * the rest. Creation reaches the game store through the Boot singleton. The script-wide enable
 * handler sends one per-ability action back through Dispatcher for each change, so listeners hear
 * of those after the outer action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UniRx;

/// <summary>
/// Holds every ability by id. Creating an ability also creates its visual twin, which the visual
/// side reads at once.
/// </summary>
[Serializable]
public class AbilitySimulationState : IState<IEnumerable<AbilitySimulation>, AbilitySimulation, AbilityAction>
{
    [ShowInInspector] public readonly ReactiveDictionary<string, AbilitySimulation> AbilitySimulations = new ReactiveDictionary<string, AbilitySimulation>();

    private IEnumerable<AbilitySimulation> AbilityActionCreate(AbilityActionCreate action)
    {
        var gameStore = Singleton<Boot>.Instance.GameStore;
        var abilityScript = gameStore.GetAbilityScript(action.AbilityScriptId);
        var abilitySimulation = new AbilitySimulation(action.Id, abilityScript);
        // Add throws on a duplicate key before the visual is registered, so a repeated id adds no
        // extra visual.
        AbilitySimulations.Add(abilitySimulation.Guid, abilitySimulation);
        gameStore.abilityVisualState.Add(AbilityVisual.CreateAbilityVisual(action.Id, abilityScript,
            gameStore.GetManaVisual(abilityScript.Mana)));

        return new[] {abilitySimulation};
    }

    private IEnumerable<AbilitySimulation> AbilityActionRemove(AbilityActionRemove action)
    {
        // An unknown id throws here before anything is removed. The removed simulation is still
        // returned so callers can act on it.
        var abilitySimulation = AbilitySimulations[action.Id];
        AbilitySimulations.Remove(action.Id);
        return new[] {abilitySimulation};
    }

    private IEnumerable<AbilitySimulation> AbilityActionCast(AbilityActionCast action)
    {
        // An unknown id throws, as in every handler that indexes the dictionary.
        var abilitySimulation = AbilitySimulations[action.Id];
        abilitySimulation.Cast();

        return new[] {abilitySimulation};
    }

    private IEnumerable<AbilitySimulation> AbilityActionCancelCast(AbilityActionCancelCast action)
    {
        // A null Id cancels every casting ability, otherwise only the matching one. For example,
        // with A and C casting and B idle, null gives [A, C] and "B" gives nothing. ToList fixes
        // the set before CancelCast runs.
        var cancelled = AbilitySimulations.Values
            .Where(ability => ability.IsCasting && (action.Id == null || ability.Guid == action.Id))
            .ToList();
        foreach (var abilitySimulation in cancelled)
        {
            abilitySimulation.CancelCast();
        }

        return cancelled;
    }

    private IEnumerable<AbilitySimulation> AbilityActionActivate(AbilityActionActivate action)
    {
        var abilitySimulation = AbilitySimulations[action.Id];
        abilitySimulation.Activate(action.Level);

        return new[] {abilitySimulation};
    }

    private IEnumerable<AbilitySimulation> AbilityActionUpdateEnabled(AbilityActionUpdateEnabled action)
    {
        var abilitySimulation = AbilitySimulations[action.Id];
        abilitySimulation.SetEnabled(action.IsEnabled);

        return new[] {abilitySimulation};
    }

    /// <summary>
    /// Each ability of the script whose flag differs gets its own update, so the visuals follow.
    /// </summary>
    private IEnumerable<AbilitySimulation> AbilityActionScriptUpdateEnabled(AbilityActionScriptUpdateEnabled action)
    {
        // ToList fixes the set before the nested dispatches change IsEnabled. For example, three
        // abilities of the script flagged true, false, false, with IsEnabled true, give two
        // updates.
        var changed = AbilitySimulations.Values
            .Where(ability => ability.AbilityScript.Guid == action.AbilityScriptId && ability.IsEnabled != action.IsEnabled)
            .ToList();
        foreach (var abilitySimulation in changed)
        {
            Dispatcher.Dispatch(this, new AbilityActionUpdateEnabled {Id = abilitySimulation.Guid, IsEnabled = action.IsEnabled});
        }

        return changed;
    }

    public IEnumerable<AbilitySimulation> ProcessAction(AbilityAction action)
    {
        switch (action)
        {
            case AbilityActionCreate abilityActionCreate:
                return AbilityActionCreate(abilityActionCreate);
            case AbilityActionRemove abilityActionRemove:
                return AbilityActionRemove(abilityActionRemove);
            case AbilityActionCast abilityActionCast:
                return AbilityActionCast(abilityActionCast);
            case AbilityActionCancelCast abilityActionCancelCast:
                return AbilityActionCancelCast(abilityActionCancelCast);
            case AbilityActionActivate abilityActionActivate:
                return AbilityActionActivate(abilityActionActivate);
            case AbilityActionUpdateEnabled abilityActionUpdateEnabled:
                return AbilityActionUpdateEnabled(abilityActionUpdateEnabled);
            case AbilityActionScriptUpdateEnabled abilityActionScriptUpdateEnabled:
                return AbilityActionScriptUpdateEnabled(abilityActionScriptUpdateEnabled);
            case AbilityActionCastModifiers abilityActionCastModifiers:
                // Changes nothing here and only reports the targeted ability; an unknown id
                // throws.
                return new[] {AbilitySimulations[abilityActionCastModifiers.Id]};
            default:
                return Enumerable.Empty<AbilitySimulation>();
        }
    }

    public IEnumerable<AbilitySimulation> ProcessAnyAction(IAction action)
    {
        return action is not AbilityAction abilityAction ? Enumerable.Empty<AbilitySimulation>() : ProcessAction(abilityAction);
    }

    public bool CanProcessAction(IAction action)
    {
        return action is AbilityAction;
    }
}
