using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A shared asset that raises an event with one argument. Subclasses fix the types so that Unity
/// can serialize them.
/// </summary>
public abstract class GameEventGeneric<T, TSelf, TUnityEvent> : ScriptableObject
    where TSelf : GameEventGeneric<T, TSelf, TUnityEvent>
    where TUnityEvent : UnityEvent<T>, new()
{
    private readonly TUnityEvent @event = new TUnityEvent();

    public TUnityEvent Event => @event;

    public void Raise(T value)
    {
        @event.Invoke(value);
    }
}
