/// <summary>
/// Activates a gem's match effects, optionally disabling it first.
/// </summary>
public class GemActionActivated : GemAction
{
    public string Id;
    public bool DisableAfterActivation;
}
