/// <summary>
/// Base type for every action sent to the notification state.
/// </summary>
public abstract class NotificationAction : IAction
{
}
