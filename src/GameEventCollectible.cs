/*
 * Shared asset event that raises a Collectible to every listener.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(menuName = "GameEvent/GameEventCollectible")]
public class GameEventCollectible : GameEventGeneric<Collectible, GameEventCollectible, CollectibleEvent> { }
