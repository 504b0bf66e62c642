/// <summary>
/// Enables or disables every ability of one ability script.
/// </summary>
public class AbilityActionScriptUpdateEnabled : AbilityAction
{
    public string AbilityScriptId;
    public bool IsEnabled;
}
