/*
 * Parsed block that holds its ActionType plus its inner actions, nested lists included.
 */
using System.Collections.Generic;

public class BlockActionList : BlockAction
{
    public BlockActionType ActionType;
    public List<IAction> Actions = new List<IAction>();
}
