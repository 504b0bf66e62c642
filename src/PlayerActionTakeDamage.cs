/*
 * Damage action data: the target Id, the gem script and attacker IDs, an amount, a list of board
 * positions, an optional gem tag, buff tags and a projectile prefab.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

using UnityEngine;
using UnityEngine.Serialization;

public class PlayerActionTakeDamage : PlayerAction
{
    public string Id;
    public string GemScript;
    public int Damage;
    public string AttackingPlayerId;
    public List<Vector2Int> Position;
    public GemTag? Tag;
    public HashSet<BuffTag> BuffTags;
    public GameObject ProjectilePrefab;
}
