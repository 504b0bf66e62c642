/// <summary>
/// Removes a tag from a gem.
/// </summary>
public class GemActionRemoveTag : GemAction
{
    public string Id;
    public GemTag GemTag;
}
