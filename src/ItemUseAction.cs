/// <summary>
/// An item used in battle, from one player on another.
/// </summary>
public class ItemUseAction : ItemAction
{
    public string ItemId;
    public string SourcePlayerId;
    public string TargetPlayerId;
}
