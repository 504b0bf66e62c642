/*
 * Processes actions into an enumerable of elements; CanProcessAction lets a caller check any
 * action before passing it to ProcessAnyAction.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

public interface IState<
    out TList, out TElement, in TAction> where TList : IEnumerable<TElement>
    where TAction : IAction
{
    TList ProcessAction(TAction action);
    TList ProcessAnyAction(IAction action);
    bool CanProcessAction(IAction action);
}
