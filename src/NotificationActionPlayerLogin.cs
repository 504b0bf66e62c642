/// <summary>
/// The player is logging in.
/// </summary>
public class NotificationActionPlayerLogin : NotificationAction
{
}
