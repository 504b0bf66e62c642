/// <summary>
/// Casts an ability: at once, or after a target gem is picked.
/// </summary>
public class AbilityActionCast : AbilityAction
{
    public string Id;
}
