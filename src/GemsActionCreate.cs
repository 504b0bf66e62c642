using System.Collections.Generic;

/// <summary>
/// Creates several gems in one action, in list order.
/// </summary>
public class GemsActionCreate : GemAction
{
    public IEnumerable<GemActionCreate> GemActionsCreateList;
}
