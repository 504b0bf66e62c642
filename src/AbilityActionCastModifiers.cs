using System.Collections.Generic;

/// <summary>
/// The modifiers a cast was made with, for the visuals.
/// </summary>
public class AbilityActionCastModifiers : AbilityAction
{
    public string Id;
    public HashSet<BuffTag> BuffTags;
}
