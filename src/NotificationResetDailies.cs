/// <summary>
/// The daily achievements have passed their reset time.
/// </summary>
public class NotificationResetDailies : NotificationAction
{
}
