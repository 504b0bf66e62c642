/// <summary>
/// Kinds of battle, each with a fixed numeric value of zero or one.
/// </summary>
public enum BattleType
{
	Puzzle = 0,
	PetCapture = 1
}
