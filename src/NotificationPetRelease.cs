/// <summary>
/// A pet was released for CurrencyAmount soft currency.
/// </summary>
public class NotificationPetRelease : NotificationAction
{
    public PlayerObject PetObject;
    public int CurrencyAmount;
}
