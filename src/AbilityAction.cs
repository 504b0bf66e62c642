/// <summary>
/// Base type for every action aimed at the abilities.
/// </summary>
public abstract class AbilityAction : IAction
{
}
