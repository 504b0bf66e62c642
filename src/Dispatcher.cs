using System.Collections.Generic;
using System.Linq;
using Common.Dispatcher;

/// <summary>
/// Hands an action to its state, then tells every listener of ActionEvent about it. Actions that a
/// state dispatches while it processes another are told after that one, in the order dispatched.
/// </summary>
public static class Dispatcher
{
    public static readonly UnityEventAction ActionEvent = new UnityEventAction();

    private static readonly Queue<IAction> untold = new Queue<IAction>();
    private static bool isBusy;

    public static IEnumerable<TSimulation> Dispatch<TSimulation, TAction>(
        IState<IEnumerable<TSimulation>, TSimulation, TAction> state, TAction action) where TAction : IAction
    {
        untold.Enqueue(action);
        var wasBusy = isBusy;
        isBusy = true;
        try
        {
            // Materialized so the state changes even when the caller ignores the result.
            var simulations = state.ProcessAction(action).ToList();
            while (!wasBusy && untold.Count > 0)
            {
                var next = untold.Dequeue();
                ActionEvent.Invoke(next.GetType(), next);
            }

            return simulations;
        }
        finally
        {
            // An action that throws leaves later dispatches free to be told.
            isBusy = wasBusy;
        }
    }
}
