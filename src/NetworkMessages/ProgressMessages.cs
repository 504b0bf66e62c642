/*
 * Serializable payloads for achievement, daily, tutorial trigger and spawn progress messages. Each
 * is an empty marker except the spawn progress response and the per-zone save request.
 */
using System;

namespace NetworkMessages
{
    [Serializable]
    public struct AchievementProgressInfoRequest
    {
    }

    [Serializable]
    public struct AchievementDataSaveResponse
    {
    }

    [Serializable]
    public struct DailiesRequest
    {
    }

    [Serializable]
    public struct FtueProgressInfoRequest
    {
    }

    [Serializable]
    public struct FtueBoardTriggersRequest
    {
    }

    [Serializable]
    public struct FtueDisableTriggerResponse
    {
    }

    [Serializable]
    public struct FtueTriggeredAbilityUpdateResponse
    {
    }

    [Serializable]
    public struct FtueTriggeredMatchEffectUpdateResponse
    {
    }

    [Serializable]
    public struct SpawnProgressDataRequest
    {
    }

    [Serializable]
    public struct SpawnProgressDataResponse
    {
        /// <summary>
        /// Spawn progress for all zones is returned as a single SpawnDictionary.
        /// </summary>
        public SpawnDictionary SpawnDictionary;
    }

    [Serializable]
    public struct ZoneSpawnProgressDataSaveRequest
    {
        /// <summary>
        /// A save covers one zone at a time, named by ZoneId, together with that zone's
        /// ZoneDictionary.
        /// </summary>
        public string ZoneId;
        public ZoneDictionary ZoneProgressionData;
    }

    [Serializable]
    public struct ZoneSpawnProgressDataSaveResponse
    {
    }
}
