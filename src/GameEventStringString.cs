using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Non-generic subclass so Unity can serialize the event and show it in the inspector.
/// </summary>
[System.Serializable]
public class UnityEventStringString : UnityEvent<string, string> { }

/// <summary>
/// Raised with two strings, e.g. a player id and a text to show.
/// </summary>
[CreateAssetMenu(menuName = "GameEvent/GameEventStringString")]
public class GameEventStringString : ScriptableObject
{
    private readonly UnityEventStringString @event = new UnityEventStringString();

    public UnityEventStringString Event => @event;

    public void Raise(string first, string second)
    {
        @event.Invoke(first, second);
    }
}
