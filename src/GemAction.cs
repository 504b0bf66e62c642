/// <summary>
/// Base type for every action aimed at the gem state.
/// </summary>
public abstract class GemAction : IAction
{
}
