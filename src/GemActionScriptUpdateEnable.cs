/// <summary>
/// Enables or disables every gem of one gem script.
/// </summary>
public class GemActionScriptUpdateEnable : GemAction
{
    public string GemScriptId;
    public bool IsEnabled;
}
