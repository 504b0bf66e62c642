/// <summary>
/// Base type for every action aimed at the player abilities.
/// </summary>
public abstract class PlayerAbilityAction : IAction
{
}
