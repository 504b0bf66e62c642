/*
 * Asset event raising a GameObject, with a concrete UnityEvent subclass Unity can serialize.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventGameObject : UnityEngine.Events.UnityEvent<GameObject> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventGameObject")]
public class GameEventGameObject : GameEventGeneric<GameObject, GameEventGameObject, UnityEventGameObject> { }
