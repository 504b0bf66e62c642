/*
 * Asset event raising an ErrorMessage, with a concrete UnityEvent subclass so Unity can serialize
 * it.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventErrorMessage : UnityEngine.Events.UnityEvent<ErrorMessage> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventErrorMessage")]
public class GameEventErrorMessage : GameEventGeneric<ErrorMessage, GameEventErrorMessage, UnityEventErrorMessage> { }
