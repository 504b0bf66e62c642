/// <summary>
/// The player's data was saved on the way out.
/// </summary>
public class NotificationActionPlayerLogout : NotificationAction
{
}
