/// <summary>
/// Creates an ability from an ability script.
/// </summary>
public class AbilityActionCreate : AbilityAction
{
    public string Id;
    public string AbilityScriptId;
}
