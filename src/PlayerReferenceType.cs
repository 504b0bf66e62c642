/// <summary>
/// Slots an entity reference can point to, namely the player, three pets or the enemy, each with a
/// fixed number.
/// </summary>
public enum PlayerReferenceType
{
	Player = 0,
	Pet1 = 1,
	Pet2 = 2,
	Pet3 = 3,
	Enemy = 4,
}
