/*
 * Serializable payloads for loading, fetching and saving player data and for error replies. Only
 * PlayerDataResponse and PlayerDataSaveRequest carry a PlayerData; the others are empty marker
 * types.
 */
using System;

namespace NetworkMessages
{
    [Serializable]
    public struct LoadDataRequest
    {
    }

    [Serializable]
    public struct LoadDataResponse
    {
    }

    [Serializable]
    public struct PlayerDataRequest
    {
    }

    [Serializable]
    public struct PlayerDataResponse
    {
        /// <summary>
        /// The whole player record is sent as one PlayerData value.
        /// </summary>
        public PlayerData PlayerData;
    }

    [Serializable]
    public struct PlayerDataSaveRequest
    {
        /// <summary>
        /// The save request sends the whole PlayerData, not only changed fields.
        /// </summary>
        public PlayerData PlayerData;
    }

    [Serializable]
    public struct PlayerDataSaveResponse
    {
    }

    [Serializable]
    public struct SavePlayerDataRequest
    {
    }

    [Serializable]
    public struct SavePlayerDataResponse
    {
    }

    [Serializable]
    public struct ErrorMessageResponse
    {
    }
}
