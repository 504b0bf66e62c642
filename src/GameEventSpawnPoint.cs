/*
 * Asset event raising a SpawnPoint, with a concrete UnityEvent subclass so Unity can serialize it.
 */
using UnityEngine;

[System.Serializable]
public class UnityEventSpawnPoint : UnityEngine.Events.UnityEvent<SpawnPoint> { }

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventSpawnPoint")]
public class GameEventSpawnPoint : GameEventGeneric<SpawnPoint, GameEventSpawnPoint, UnityEventSpawnPoint> { }
