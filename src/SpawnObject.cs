/*
 * Spawn definition asset with a fixed list of enemies and a respawn timer of up to one day.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu( menuName = "Spawn/SpawnObject" )]
public class SpawnObject : SpawnObjectBase
{
    [SerializeField]
    private List<EnemyData> spawnList = new List<EnemyData>();

    [Range( 0, 24  * 60 )]
    [SerializeField]
    private int respawnTimerMins = 24 * 60;
    
    public override int RespawnTimerMins => respawnTimerMins;

    /// <summary>
    /// Returns the whole list for pet spawns, respawnable spawns or a never-defeated point. A
    /// defeated non-pet point with respawn disabled gets nothing.
    /// </summary>
    public override IEnumerable<EnemyData> GetSpawnWaveData( int playerLevel, int defeatCount, bool isInitialSpawn, SpawnPoint.SpawnPointState spawnPointState )
    {
        if ( spawnPointState is SpawnPoint.SpawnPointState.Pet || AllowRespawn || defeatCount == 0 )
        {
            return spawnList;
        }

        return Enumerable.Empty<EnemyData>();
    }
    
    public override PlayerObject GetBossPlayerObject()
    {
        if (spawnList.Count <= 0)
        {
            return null;
        }

        // The last entry counts as the boss, and the result is null when the list is empty.
        return spawnList.Last().EnemyScript;
    }
}
