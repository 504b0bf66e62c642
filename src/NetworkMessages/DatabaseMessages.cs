/*
 * Serializable records sent in PlayerService save requests: per-achievement progress, placed
 * chests, per-Ftue status and per-spawn-point progress. Spawn-point records are grouped by string
 * key into ZoneDictionary, and those are grouped into SpawnDictionary, giving a two-level map. The
 * zone save request sends one inner map at a time.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace NetworkMessages
{
    [Serializable]
    public class AchievementData
    {
        [ReadOnly] public string AchievementId;
        public long StartTime;
        public long LastUpdateTime;
        public long ExpiryTime;
        public int Progress;
        public int Level;
        public int LastClaimedLevel;
        /// <summary>
        /// New records start LOCKED unless a status is assigned.
        /// </summary>
        public AchievementStatusEnum Status = AchievementStatusEnum.LOCKED;

        /// <summary>
        /// Leaves AchievementId null; the overload below sets it.
        /// </summary>
        public AchievementData()
        {
        }

        public AchievementData(string achievementId)
        {
            AchievementId = achievementId;
        }
    }

    [Serializable]
    public class ChestData
    {
        public string ChestId;
        public string RewardId;
        public string ZoneId;
        public Vector3 Position;
        public int Level;
    }

    [Serializable]
    public class FtueData
    {
        [ReadOnly] public string FtueId;
        public FtueStatusEnum Status;


        public FtueData()
        {
        }

        public FtueData(string ftueId)
        {
            FtueId = ftueId;
        }
    }

    [Serializable]
    public class SpawnPointData
    {
        [Obsolete]
        public string EnemyGuid;
        [Obsolete]
        public int Level;

        public long NextSpawnTime;
        public int DefeatCount;

        public SpawnPoint.SpawnPointState spawnState;

        public SpawnPointData()
        {
            EnemyGuid = string.Empty;
            Level = 1;
            // The file time of DateTime.MaxValue is later than any real time, so a fresh record
            // has no near spawn time until one is assigned.
            NextSpawnTime = DateTime.MaxValue.ToFileTimeUtc();
        }
    }


    [Serializable]
    public class ZoneDictionary : Dictionary<string, SpawnPointData>
    {
    }

    [Serializable]
    public class SpawnDictionary : Dictionary<string, ZoneDictionary>
    {
    }
}
