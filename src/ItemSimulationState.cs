/*
 * Item state that accepts every ItemAction through CanProcessAction, yet both of its process
 * methods return an empty sequence and it keeps no state.
 */
using System.Collections.Generic;
using System.Linq;

public class ItemSimulationState : IState<IEnumerable<Item>, Item, ItemAction> {

    public IEnumerable<Item> ProcessAction(ItemAction action)
        {
            return Enumerable.Empty<Item>();
        }

        public IEnumerable<Item> ProcessAnyAction(IAction action)
        {
            return Enumerable.Empty<Item>();
        }

        public bool CanProcessAction(IAction action)
        {
            return action is ItemAction;
        }
}
