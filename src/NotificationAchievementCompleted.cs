/// <summary>
/// An achievement has reached COMPLETED at Level.
/// </summary>
public class NotificationAchievementCompleted : NotificationAction
{
    public string AchievementId;
    public int Level;
}
