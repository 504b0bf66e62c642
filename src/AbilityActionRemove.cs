/// <summary>
/// Removes an ability.
/// </summary>
public class AbilityActionRemove : AbilityAction
{
    public string Id;
}
