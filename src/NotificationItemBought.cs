/// <summary>
/// A shop bundle was bought or redeemed.
/// </summary>
public class NotificationItemBought : NotificationAction
{
    public ItemScriptableObject ObtainedItemObject;
    public string BundleId;
}
