/// <summary>
/// A pet was tamed with ItemObject.
/// </summary>
public class NotificationPetCatch : NotificationAction
{
    public PlayerObject PetObject;
    public ItemScriptableObject ItemObject;
}
