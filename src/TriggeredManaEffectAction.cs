using JetBrains.Annotations;
using System.Collections.Generic;

/// <summary>
/// Triggered mana board effect. It inherits Id and Positions.
/// </summary>
public class TriggeredManaEffectAction : BoardEffectAction
{
  public HashSet<BuffTag> BuffTags;
}
