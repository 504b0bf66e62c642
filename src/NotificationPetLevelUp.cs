/// <summary>
/// A pet was fed and levelled up.
/// </summary>
public class NotificationPetLevelUp : NotificationAction
{
    public PlayerObject PetObject;
}
