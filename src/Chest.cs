/*
 * Plain data holder for a chest: its identifiers, level, spawn position and references to its
 * spawn point, player object and icon.
 */
using UnityEngine;

public class Chest
{
    public string ChestId;
    public string RewardId;
    public string ZoneId;
    public int Level;
    public Vector3 SpawnPosition { get; set; }
    public ChestSpawn ChestSpawn { get; set; }
    public PlayerObject PlayerObject { get; set; }
    public Transform IconTransform;
    public bool IsNormal;



    public Chest() { }

}
