using UnityEngine;

/// <summary>
/// Creates one gem of a gem script at a cell.
/// </summary>
public class GemActionCreate : GemAction
{
    public string Id;
    public string GemScript;
    public int Level;
    public Vector2Int Position;
    public GemCreationDirection CreationDirection;
}
