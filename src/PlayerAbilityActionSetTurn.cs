/// <summary>
/// Sets a player ability's turn counter.
/// </summary>
public class PlayerAbilityActionSetTurn : PlayerAbilityAction
{
    public string Id;
    public int Turn;
}
