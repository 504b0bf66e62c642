/*
 * Declares a serializable Unity event carrying a ManaScriptableObject, and a mana game event asset
 * created from the GameEvent menu.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventMana : UnityEngine.Events.UnityEvent<ManaScriptableObject> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventMana")]
public class GameEventMana : GameEventGeneric<ManaScriptableObject, GameEventMana, UnityEventMana> { }
