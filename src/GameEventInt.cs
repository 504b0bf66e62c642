/*
 * Shared asset event that raises an int to every listener.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventInt")]
public class GameEventInt : GameEventGeneric<int, GameEventInt, UnityEventInt> { }
