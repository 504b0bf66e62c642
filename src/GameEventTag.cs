/*
 * Declares a serializable Unity event carrying an ObjectTag, and a tag game event asset created
 * from the GameEvent menu.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventTag : UnityEngine.Events.UnityEvent<ObjectTag> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventTag")]
public class GameEventTag : GameEventGeneric<ObjectTag, GameEventTag, UnityEventTag> { }
