/// <summary>
/// Trigger action data holding a trigger effect and a player ID.
/// </summary>
public class TriggerActionCreate : TriggerAction
{
    public BaseTriggerEffect TriggerEffect;
    public string PlayerId;
}
