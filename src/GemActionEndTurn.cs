/// <summary>
/// Runs a gem's end-of-turn effects.
/// </summary>
public class GemActionEndTurn : GemAction
{
    public string Id;
}
