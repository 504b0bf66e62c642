/// <summary>
/// Animation states a character can play, in the world and in battle.
/// </summary>
public enum AnimationState
{
	WorldIdle,
	WorldRun,
	BattleAttack,
	BattleCast,
	BattleHeal,
	BattleIdle,
	BattleOnTakeDamage,
	BattleUseItemOnSelf,
	BattleUseItemOnTarget,
	TryCapturing,
	BattleReady,
	Eat,
	BattleDeath
}
