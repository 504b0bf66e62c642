using UnityEngine;

/// <summary>
/// Marks the cell of a match whose effect creates a gem, so the gem created there gets a tooltip.
/// Two hints for the same cell are equal.
/// </summary>
public class BoardHintMatchEffects : BoardHint
{
    public Vector2Int GemPosition;

    public override bool Equals(object obj)
    {
        return obj is BoardHintMatchEffects other && GemPosition == other.GemPosition;
    }

    public override int GetHashCode()
    {
        return GemPosition.GetHashCode();
    }
}
