/// <summary>
/// Tags passed as a set with an attack to mark modifiers such as critical hits.
/// </summary>
public enum BuffTag
{
	Critical,
	Bonus,
	FirstStrike,
	AttackUp,
	ChargeUp
}
