/// <summary>
/// Visual side of a player entity, playing attack, heal and cast with their values.
/// </summary>
public interface IPlayerEntityVisual
{
	void Attack(int damage, string target, System.Collections.Generic.HashSet<BuffTag> buffTags);
	void Heal(int healAmount);
	void Cast();
}
