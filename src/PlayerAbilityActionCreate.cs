/// <summary>
/// Adds a player ability with its turn counter.
/// </summary>
public class PlayerAbilityActionCreate : PlayerAbilityAction
{
    public string Id;
    public string AbilityScriptId;
    public int InitalTurn;
    public bool IsPassive;
    public int Level;
    public int NoOfTurnsAbility;
    public bool IsEnrageAbility;
}
