/// <summary>
/// Enables or disables one gem.
/// </summary>
public class GemActionUpdateEnable : GemAction
{
    public string Id;
    public bool IsEnabled;
}
