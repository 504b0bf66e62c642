/// <summary>
/// Trigger action data that pairs a trigger Id with a nested IAction.
/// </summary>
public class TriggerActionTrigger : TriggerAction
{
    public string Id;
    public IAction Action;
}
