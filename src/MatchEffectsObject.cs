/*
 * Asset that holds a list of match effects. On each match it first dispatches a match-effect
 * action tagged with its stored id to the gem simulation state, then applies every listed effect
 * in order. The two overloads differ only in whether a position is carried through.
 */
using System.Collections.Generic;
using Common.Dispatcher;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Effect/MatchEffectsObject")]
public class MatchEffectsObject : SerializedScriptableObject, IMatchEffectsObject
{
    [SerializeField]
    private List<BaseMatchEffect> matchEffects = new List<BaseMatchEffect>();

    /// <summary>
    /// Serialized but hidden from the inspector; this value identifies the asset in dispatched
    /// actions.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private string guid;

    [SerializeField]
    private BattleTextUI battleTextUI;

    public IReadOnlyList<BaseMatchEffect> MatchEffects => matchEffects;

    public string Guid => guid;

    public BattleTextUI BattleTextUI => battleTextUI;

    public void OnMatch(IList<Vector2Int> matchedGems, Vector2Int position, int level)
    {
        // The action is dispatched before any listed effect is applied.
        Dispatcher.Dispatch(Boot.Instance.GameStore.gemSimulationState, new GemActionMatchEffect
        {
            MatchEffectId = guid,
            MatchedGems = matchedGems,
            Position = position,
            Level = level
        });
        foreach (var matchEffect in matchEffects)
        {
            matchEffect.ApplyEffect(matchedGems, position, level);
        }
    }

    public void OnMatch(IList<Vector2Int> matchedGems, int level)
    {
        Dispatcher.Dispatch(Boot.Instance.GameStore.gemSimulationState, new GemActionMatchEffect
        {
            MatchEffectId = guid,
            MatchedGems = matchedGems,
            Level = level
        });
        foreach (var matchEffect in matchEffects)
        {
            matchEffect.ApplyEffect(matchedGems, level);
        }
    }
}
