/// <summary>
/// Sets a gem's chain health.
/// </summary>
public class GemActionUpdateChainHealth : GemAction
{
    public string Id;
    public int ChainHealth;
}
