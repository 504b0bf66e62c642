/// <summary>
/// Base type for every action aimed at the mana pools.
/// </summary>
public abstract class ManaAction : IAction
{
}
