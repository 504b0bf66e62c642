/// <summary>
/// Shows the tutorial for a battle item slot.
/// </summary>
public class ItemFtueAction : ItemAction
{
    public int ItemSlot;
    public string PlayerId;
    public string TriggerId;
}
