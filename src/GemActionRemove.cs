using UnityEngine;

/// <summary>
/// Removes a gem from the board.
/// </summary>
public class GemActionRemove : GemAction
{
    public string Id;
    public Vector2Int Position;
}
