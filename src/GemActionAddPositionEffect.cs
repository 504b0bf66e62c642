/// <summary>
/// Adds a position effect to a gem.
/// </summary>
public class GemActionAddPositionEffect : GemAction
{
    public string Id;
    public BaseEffectScriptable Effect;
}
