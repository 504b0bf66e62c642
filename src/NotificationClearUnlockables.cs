/// <summary>
/// The player has seen the entry NotificationId under Topic.
/// </summary>
public class NotificationClearUnlockables : NotificationAction
{
    public NotificationBadgeTopic Topic;
    public string NotificationId;
}
