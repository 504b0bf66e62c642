/*
 * Asset event raising a Vector3, with a concrete UnityEvent subclass Unity can serialize.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventVector3 : UnityEngine.Events.UnityEvent<Vector3> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventVector3")]
public class GameEventVector3 : GameEventGeneric<Vector3, GameEventVector3, UnityEventVector3> { }
