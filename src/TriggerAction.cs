/// <summary>
/// Base type for trigger actions; it adds nothing to IAction.
/// </summary>
public class TriggerAction : IAction
{
}
