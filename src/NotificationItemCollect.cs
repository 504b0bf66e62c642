/// <summary>
/// A collectible item was picked up in the world.
/// </summary>
public class NotificationItemCollect : NotificationAction
{
    public ItemScriptableObject ItemObject;
    public int Amount;
}
