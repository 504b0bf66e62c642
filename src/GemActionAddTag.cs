/// <summary>
/// Adds a tag to a gem.
/// </summary>
public class GemActionAddTag : GemAction
{
    public string Id;
    public GemTag GemTag;
}
