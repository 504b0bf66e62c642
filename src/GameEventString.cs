/*
 * Shared asset event that raises a string to every listener.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventString")]
public class GameEventString : GameEventGeneric<string, GameEventString, UnityEventString> { }
