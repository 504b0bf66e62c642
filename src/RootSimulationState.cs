/*
 * Accepts block actions for the dispatcher but keeps no state and returns an empty result for each
 * one.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

public class RootSimulation {
}

public class RootSimulationState : IState<IEnumerable<RootSimulation>, RootSimulation, BlockAction> {
    /// <summary>
    /// RootSimulation has no members, and this handler never produces one.
    /// </summary>
    public IEnumerable<RootSimulation> ProcessAction(BlockAction action) {
        return Enumerable.Empty<RootSimulation>();
    }

    public IEnumerable<RootSimulation> ProcessAnyAction(IAction action) {
        if (action is not BlockAction blockAction) return Enumerable.Empty<RootSimulation>();
        return ProcessAction(blockAction);
    }

    public bool CanProcessAction(IAction action) {
        return action is BlockAction;
    }
}
