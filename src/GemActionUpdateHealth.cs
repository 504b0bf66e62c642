/// <summary>
/// Sets a gem's health.
/// </summary>
public class GemActionUpdateHealth : GemAction
{
    public string Id;
    public int Health;
}
