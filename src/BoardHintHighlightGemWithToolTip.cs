using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Highlights a gem and shows its tooltip. Without positions the gem is found by GemId. Two hints
/// are equal when they name the same gem and cells, so repeats are shown once.
/// </summary>
public class BoardHintHighlightGemWithToolTip : BoardHint
{
    public List<Vector2Int> GemPositions;
    public string GemId;

    public override bool Equals(object obj)
    {
        return obj is BoardHintHighlightGemWithToolTip other && GemId == other.GemId &&
               (GemPositions == other.GemPositions ||
                GemPositions != null && other.GemPositions != null && GemPositions.SequenceEqual(other.GemPositions));
    }

    public override int GetHashCode()
    {
        return GemId?.GetHashCode() ?? 0;
    }
}
