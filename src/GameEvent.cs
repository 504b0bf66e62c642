using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A shared asset that raises an event without an argument to whoever listens to it.
/// </summary>
[CreateAssetMenu(menuName = "GameEvent/GameEvent")]
public class GameEvent : ScriptableObject
{
    private readonly UnityEvent @event = new UnityEvent();

    public UnityEvent Event => @event;

    public void Raise()
    {
        @event.Invoke();
    }
}
