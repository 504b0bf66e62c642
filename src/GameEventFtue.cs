using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raised with a player id, a board trigger id, a gem id and whether to show the gem's tooltip.
/// </summary>
[System.Serializable]
public class UnityEventFtue : UnityEvent<string, string, string, bool> { }

[CreateAssetMenu(menuName = "GameEvent/GameEventFtue")]
public class GameEventFtue : ScriptableObject
{
    private readonly UnityEventFtue @event = new UnityEventFtue();

    public UnityEventFtue Event => @event;

    public void Raise(string playerEntityId, string boardTriggerId, string gemId, bool showToolTipOnGem)
    {
        @event.Invoke(playerEntityId, boardTriggerId, gemId, showToolTipOnGem);
    }
}
