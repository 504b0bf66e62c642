/// <summary>
/// A recipe was crafted.
/// </summary>
public class NotificationItemCraft : NotificationAction
{
    public string RecipeId;
    public ItemScriptableObject ItemObject;
}
