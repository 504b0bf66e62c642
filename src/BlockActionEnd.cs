/// <summary>
/// Closes the open block in VisualController only when ActionType matches the opening type.
/// </summary>
public class BlockActionEnd : BlockAction
{
    public BlockActionType ActionType;
}
