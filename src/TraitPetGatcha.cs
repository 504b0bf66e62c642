using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trait slots that each pet rolls in.
/// </summary>
[Serializable]
public class TraitPetGatcha
{
    [SerializeField]
    private Dictionary<PlayerObject, TraitPoolEntry[]> petTraitPool = new Dictionary<PlayerObject, TraitPoolEntry[]>();

    public Dictionary<PlayerObject, TraitPoolEntry[]> PetTraitPool => petTraitPool;
}
