/// <summary>
/// Activates a passive player ability.
/// </summary>
public class PlayerAbilityActionActivatePassive : PlayerAbilityAction
{
    public string Id;
}
