/// <summary>
/// Enables or disables one ability.
/// </summary>
public class AbilityActionUpdateEnabled : AbilityAction
{
    public string Id;
    public bool IsEnabled;
}
