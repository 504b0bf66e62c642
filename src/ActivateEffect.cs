/*
 * Runs a configured list of ability effects for a match, either once or once per matched gem. The
 * position overload ignores the position and uses the same loop.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateEffect : BaseMatchEffect
{
    [SerializeField]
    private bool shouldActivatePerGem;

    [JetBrains.Annotations.NotNull]
    [SerializeField]
    private List<BaseEffectScriptable> effects = new List<BaseEffectScriptable>();

    public override void ApplyEffect(IList<Vector2Int> matchedGems, int level)
    {
        // With per-gem activation, 4 matched gems run every effect 4 times and an empty list runs
        // none; otherwise each effect runs once.
        var iterate = shouldActivatePerGem ? matchedGems.Count : 1;
        for (var i = 0; i < iterate; i++)
        {
            foreach (var effect in this.effects)
            {
                effect.ApplyAbilityEffect(level);
            }
        }
    }

    public override void ApplyEffect(IList<Vector2Int> matchedGems, Vector2Int position, int level)
    {
        ApplyEffect(matchedGems, level);
    }
}
