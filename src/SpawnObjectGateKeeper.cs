/*
 * Supplies a fixed, gated wave that never respawns, and it provides no level scaling. The last
 * list entry is the boss that SpawnPoint checks for gates and pet state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Spawn/SpawnObjectGateKeeper")]
public class SpawnObjectGateKeeper : SpawnObjectBase
{
    [SerializeField]
    private List<EnemyData> spawnList = new List<EnemyData>();
    [SerializeField]
    [Range(0, 1440)]
    private int respawnTimerMins;

    public override bool HasGate => true;
    public override bool AllowRespawn => false;
    public override int RespawnTimerMins => respawnTimerMins;

    /// <summary>
    /// Before the first defeat, or in Pet state, the configured list itself is returned. SpawnNpc
    /// copies it with ToList. After a defeat in Enemy state the result is empty, so no new wave
    /// appears.
    /// </summary>
    public override IEnumerable<EnemyData> GetSpawnWaveData(int playerLevel, int defeatCount, bool isInitialSpawn, SpawnPoint.SpawnPointState spawnPointState)
    {
        if (defeatCount != 0)
        {
            if (spawnPointState != SpawnPoint.SpawnPointState.Pet)
            {
                return Enumerable.Empty<EnemyData>();
            }
        }
        return spawnList;
    }

    public override PlayerObject GetBossPlayerObject()
    {
        if (spawnList.Count <= 0)
        {
            return null;
        }

        return spawnList.Last().EnemyScript;
    }
}
