/// <summary>
/// Holds string constants shared across the program, here a pool name.
/// </summary>
public static class Constants
{
	public const string MoveToPoolName = "move_to";
}
