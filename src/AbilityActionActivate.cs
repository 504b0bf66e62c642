/// <summary>
/// Applies an ability's effects at a level for a player ability.
/// </summary>
public class AbilityActionActivate : AbilityAction
{
    public string Id;
    public int Level;
    public string PlayerAbilityId;
}
