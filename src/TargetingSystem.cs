using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// The events of a gem-target request: the request with its prompt, the chosen cell, and the
/// cancel.
/// </summary>
[CreateAssetMenu(menuName = "Systems/TargetingSystem")]
public class TargetingSystem : ScriptableObject
{
    [SerializeField, NotNull] private GameEventString requestGemSelection;
    [SerializeField, NotNull] private GameEventVector2Int gemSelectedEvent;
    [SerializeField, NotNull] private GameEvent cancelGemSelection;

    public GameEventString RequestGemSelection => requestGemSelection;
    public GameEventVector2Int GemSelectedEvent => gemSelectedEvent;
    public GameEvent CancelGemSelection => cancelGemSelection;
}
