/*
 * Shared asset event that raises a bool to every listener.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventBool")]
public class GameEventBool : GameEventGeneric<bool, GameEventBool, UnityEventBool> { }
