/// <summary>
/// Block action carrying whether the game ended in a win.
/// </summary>
public class BlockEndGame : BlockAction
{
    public bool IsWin;
}
