/// <summary>
/// Opens a block, and VisualController buffers the actions that follow until a matching end.
/// </summary>
public class BlockActionStart : BlockAction
{
    public BlockActionType ActionType;
}
