/// <summary>
/// A pet was awarded as an achievement reward.
/// </summary>
public class NotificationAwardPet : NotificationAction
{
    public string PetId;
}
