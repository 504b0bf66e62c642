/// <summary>
/// A tutorial step has completed.
/// </summary>
public class NotificationFtueCompleted : NotificationAction
{
    public string FtueId;
}
