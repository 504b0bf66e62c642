/// <summary>
/// Kinds of board action, covering swaps, matches, cascades, turns, items and game end.
/// </summary>
public enum BlockActionType
{
	InitBoard,
	Swap,
	EnemyPassive,
	Cascade,
	Generate,
	EnemyTurn,
	Match,
	Combine,
	Remove,
	Cast,
	CheckDeadlock,
	Shuffle,
	UseItem,
	EndGame,
	PlayerPassive,
	Idle,
	Resolve,
	Move,
	SwitchEnemy
}
