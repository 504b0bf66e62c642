/// <summary>
/// Adds an end-of-turn effect to a gem.
/// </summary>
public class GemActionAddEndTurnEffect : GemAction
{
    public string Id;
    public BaseEffectScriptable Effect;
}
