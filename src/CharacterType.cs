/// <summary>
/// Roles a character can have, with None meaning no role.
/// </summary>
public enum CharacterType
{
	Enemy,
	Npc,
	Pet,
	Player,
	None
}
