/// <summary>
/// Items were awarded to the player.
/// </summary>
public class NotificationItemReceive : NotificationAction
{
    public ItemScriptableObject ItemObject;
    public int Qty;
}
