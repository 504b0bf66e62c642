using System.Collections.Generic;

/// <summary>
/// Creates several mana pools in one action.
/// </summary>
public class ManasActionCreate : ManaAction
{
    public IEnumerable<ManaActionCreate> ManaActions;
}
