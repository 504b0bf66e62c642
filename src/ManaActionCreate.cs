/// <summary>
/// Creates a mana pool for a mana script.
/// </summary>
public class ManaActionCreate : ManaAction
{
    public string Id;
    public int InitialMana;
    public string ManaScript;
}
