/*
 * Asset event raising a Chest, with a concrete UnityEvent subclass Unity can serialize.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventChest : UnityEngine.Events.UnityEvent<Chest> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventChest")]
public class GameEventChest : GameEventGeneric<Chest, GameEventChest, UnityEventChest> { }
