/// <summary>
/// Adds a match effect to a gem.
/// </summary>
public class GemActionAddMatchEffect : GemAction
{
    public string Id;
    public BaseEffectScriptable Effect;
}
