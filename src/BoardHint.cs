/// <summary>
/// Base type for hints shown on the board after a block plays.
/// </summary>
public abstract class BoardHint : BlockAction
{
}
