/// <summary>
/// Runs a gem's position effects.
/// </summary>
public class GemActionPositionEffect : GemAction
{
    public string Id;
}
