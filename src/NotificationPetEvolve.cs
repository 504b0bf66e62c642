/// <summary>
/// A pet has evolved.
/// </summary>
public class NotificationPetEvolve : NotificationAction
{
    public string PetId;
}
