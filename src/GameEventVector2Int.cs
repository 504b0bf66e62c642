/*
 * Asset event raising a Vector2Int, with a concrete UnityEvent subclass Unity can serialize.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventVector2Int : UnityEngine.Events.UnityEvent<Vector2Int> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventVector2Int")]
public class GameEventVector2Int : GameEventGeneric<Vector2Int, GameEventVector2Int, UnityEventVector2Int> { }
