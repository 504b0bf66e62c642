/// <summary>
/// A tutorial step has started.
/// </summary>
public class NotificationFtueStarted : NotificationAction
{
    public string FtueId;
}
