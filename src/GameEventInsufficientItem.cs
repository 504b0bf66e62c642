using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raised with the error to show, the item to pay with, the item that is missing and how many.
/// </summary>
[System.Serializable]
public class UnityEventInsufficientItem : UnityEvent<ErrorMessage, ItemScriptableObject, ItemScriptableObject, int> { }

[CreateAssetMenu(menuName = "GameEvent/GameEventInsufficientItem")]
public class GameEventInsufficientItem : ScriptableObject
{
    private readonly UnityEventInsufficientItem @event = new UnityEventInsufficientItem();

    public UnityEventInsufficientItem Event => @event;

    public void Raise(ErrorMessage message, ItemScriptableObject fromItem, ItemScriptableObject toItem, int qty)
    {
        @event.Invoke(message, fromItem, toItem, qty);
    }
}
