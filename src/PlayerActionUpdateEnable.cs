/// <summary>
/// Action data that sets the enabled flag for an Id to IsEnabled.
/// </summary>
public class PlayerActionUpdateEnable : PlayerAction
{
    public string Id;
    public bool IsEnabled;
}
