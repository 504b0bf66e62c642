/*
 * Supplies the enemy wave for a boss spawn point, raising every enemy's level with each defeat.
 * The last entry in the list is treated as the boss.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Spawn/SpawnObjectBoss")]
public class SpawnObjectBoss : SpawnObjectBase
{
    [SerializeField]
    private List<EnemyData> spawnList = new List<EnemyData>();

    [SerializeField]
    [Range(0, 1440)]
    private int respawnTimerMins = 1440;

    [SerializeField]
    private int spawnLevelIncrement;

    public override int RespawnTimerMins => respawnTimerMins;

    public override IEnumerable<EnemyData> GetSpawnWaveData(int playerLevel, int defeatCount, bool isInitialSpawn, SpawnPoint.SpawnPointState spawnPointState)
    {
        // A wave is produced in Pet state, when AllowRespawn is true, or before the first defeat.
        // Otherwise the result is empty, so SpawnEnemy gets no wave and returns null. Level
        // example: base level 5, increment 2 and three defeats give 5 + 3 * 2 = 11. The health
        // multiplier is always reset to 1.
        if (spawnPointState == SpawnPoint.SpawnPointState.Pet || AllowRespawn || defeatCount == 0)
        {
            return spawnList.Select(data => new EnemyData(data.EnemyScript, data.EnemyLevel + (defeatCount * spawnLevelIncrement), 1f));
        }

        return Enumerable.Empty<EnemyData>();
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
