/// <summary>
/// Common base for the block markers and block lists that VisualController parses.
/// </summary>
public abstract class BlockAction : IAction
{
    
}
