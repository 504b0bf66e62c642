using System.Collections.Generic;
using System.Linq;
using Common.Dispatcher;

/// <summary>
/// Hands an action to its state, then tells every listener of ActionEvent about it.
/// </summary>
public static class Dispatcher
{
    public static readonly UnityEventAction ActionEvent = new UnityEventAction();

    public static IEnumerable<TSimulation> Dispatch<TSimulation, TAction>(
        IState<IEnumerable<TSimulation>, TSimulation, TAction> state, TAction action) where TAction : IAction
    {
        // Materialized so the state changes even when the caller ignores the result.
        var simulations = state.ProcessAction(action).ToList();
        ActionEvent.Invoke(action.GetType(), action);
        return simulations;
    }
}
