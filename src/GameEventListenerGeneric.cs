using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Passes each raise of its event on to its response while it is enabled.
/// </summary>
public abstract class GameEventListenerGeneric<T, TEvent, TUnityEvent> : MonoBehaviour
    where TEvent : GameEventGeneric<T, TEvent, TUnityEvent>
    where TUnityEvent : UnityEvent<T>, new()
{
    [SerializeField] private TEvent gameEvent;
    [SerializeField] private TUnityEvent response = new TUnityEvent();

    private void OnEnable()
    {
        gameEvent.Event.AddListener(OnEventRaised);
    }

    private void OnDisable()
    {
        gameEvent.Event.RemoveListener(OnEventRaised);
    }

    private void OnEventRaised(T value)
    {
        response.Invoke(value);
    }
}
