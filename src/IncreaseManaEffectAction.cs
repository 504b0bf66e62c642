/// <summary>
/// Board effect action type for mana increases; it adds no fields.
/// </summary>
public class IncreaseManaEffectAction : BoardEffectAction
{
}
