/*
 * Forwards a match to the referenced player's gem match effects when that player has any. The
 * position overload drops the position.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivatePlayerGemMatchEffect : BaseMatchEffect
{
    [SerializeField]
    private PlayerReference playerReference;

    public override void ApplyEffect(IList<Vector2Int> matchedGems, int level)
    {
        playerReference.GemMatchEffects?.OnMatch(matchedGems, level);
    }

    public override void ApplyEffect(IList<Vector2Int> matchedGems, Vector2Int position, int level)
    {
        ApplyEffect(matchedGems, level);
    }
}
