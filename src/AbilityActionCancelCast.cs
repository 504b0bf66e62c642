/// <summary>
/// Cancels a cast waiting for a target; a null Id cancels every such cast.
/// </summary>
public class AbilityActionCancelCast : AbilityAction
{
    public string Id;
}
