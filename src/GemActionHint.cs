/// <summary>
/// Names the two gems of a swap that makes a match.
/// </summary>
public class GemActionHint : GemAction
{
    public string HintId1;
    public string HintId2;
}
