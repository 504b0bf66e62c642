/// <summary>
/// Replaces the gem grid with an empty one of the given size.
/// </summary>
public class GemActionCreateBoard : GemAction
{
    public int Width;
    public int Height;
}
