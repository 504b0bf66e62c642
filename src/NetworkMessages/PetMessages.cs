/*
 * Serializable request and response payloads for pet operations. Each request that targets one pet
 * names it by PetId. The roll, XP and level-up responses return the pet's full PetData rather than
 * just the change.
 */
using System;
using System.Collections.Generic;

namespace NetworkMessages
{
    /// <summary>
    /// Pairs a trait id with the rating that pet has for it.
    /// </summary>
    [Serializable]
    public struct TraitData
    {
        public string TraitId;
        public int TraitRating;
    }

    [Serializable]
    public struct PetDataRequest
    {
    }

    [Serializable]
    public struct PetDataResponse
    {
        public List<PetData> PetDataList;
        /// <summary>
        /// Sent next to the list as its own field, not as one of its entries.
        /// </summary>
        public PetData DefaultPetData;
    }

    [Serializable]
    public struct PetDataSaveRequest
    {
        public string PetId;
        public PetData PetData;
    }

    [Serializable]
    public struct PetDataSaveResponse
    {
    }

    [Serializable]
    public struct PetReleaseRequest
    {
        public string PetId;
    }

    [Serializable]
    public struct PetReleaseResponse
    {
        /// <summary>
        /// Quantity of soft currency granted for releasing the pet named by PetId.
        /// </summary>
        public int SoftCurrencyQty;
        public string PetId;
    }

    [Serializable]
    public struct PetRollTraitRequest
    {
        public string PetId;
    }

    [Serializable]
    public struct PetRollTraitResponse
    {
        public PetData PetData;
    }

    [Serializable]
    public struct PetUpdateXpRequest
    {
        public string PetId;
        /// <summary>
        /// An XP amount sent for the pet named by PetId.
        /// </summary>
        public int Xp;
    }

    [Serializable]
    public struct PetUpdateXpResponse
    {
        public PetData PetData;
    }

    [Serializable]
    public struct PetLevelUpRequest
    {
        public string PetId;
    }

    [Serializable]
    public struct PetLevelUpResponse
    {
        public PetData PetData;
    }
}
