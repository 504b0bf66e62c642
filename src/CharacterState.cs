/// <summary>
/// States a character can be in, in the world or in battle, including death.
/// </summary>
public enum CharacterState
{
	Idle,
	Moving,
	BattleMove,
	BattleIdle,
	Dead
}
