/// <summary>
/// Action data that pairs an Id with a heal buff amount.
/// </summary>
public class PlayerActionBuffHeal : PlayerAction
{
    public string Id;
    public int HealBuff;
}
