/// <summary>
/// Base type for every action aimed at the items.
/// </summary>
public abstract class ItemAction : IAction
{
}
