/*
 * Plain serializable data carriers with no logic. The message envelope pairs a correlation id and
 * an untyped payload with an error code. The other types are field-only records for inventory
 * entries, pet state and player state, and they can be filled after construction.
 */
using System;
using System.Collections.Generic;

namespace NetworkMessages
{
    [Serializable]
    public class NetworkMessage : IMessage
    {
        /// <summary>
        /// Leaving out errorCode gives ErrorCode.Success, so a message counts as successful unless
        /// a code is passed explicitly.
        /// </summary>
        public NetworkMessage(string correlationId, object payload, ErrorCode errorCode = ErrorCode.Success)
        {
            CorrelationId = correlationId;
            Payload = payload;
            ErrorCode = errorCode;
        }

        public string CorrelationId { get; set; }

        public object Payload { get; set; }

        public ErrorCode ErrorCode { get; set; }
    }
    
    [Serializable]

    public class ItemInventoryEntry
    {
        public int Qty;
        public string ItemId;

        public ItemInventoryEntry()
        {
        }

        /// <summary>
        /// The parameter order (itemId, qty) is the reverse of the field order; the parameterless
        /// constructor above leaves Qty at 0 and ItemId null.
        /// </summary>
        public ItemInventoryEntry(string itemId, int qty)
        {
            Qty = qty;
            ItemId = itemId;
        }
    }

    [Serializable]
    public class PetData
    {
        public string PetId;
        public string PlayerObjectId;
        public List<TraitData> BaseTraits;
        public List<TraitData> Traits;
        public int Level;
        public int ProgressionPoints;
        public bool IsEquipped;
        public int TimesRerolled;
        [Obsolete] public bool IsFollowing;
    }
    
    [Serializable]
    public class PlayerData
    {
        [Obsolete]
        public int Level;
        
        public int Xp;
        public UnityEngine.Vector3 Position;

        public long LastLogin;
        public long LastLogout;

        public string CurrentZoneName;
        
        public long FirstLogin;
    }
}
