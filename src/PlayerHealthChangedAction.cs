/// <summary>
/// Carries a player entity id together with that entity's health value.
/// </summary>
public class PlayerHealthChangedAction : IAction
{
    public string PlayerEntityId;
    public int PlayerHealth;
}
