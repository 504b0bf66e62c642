/*
 * Shield-damage action data; unlike damage actions, it holds a single optional position and a
 * shield value.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

using UnityEngine;

public class PlayerActionTakeShieldDamage : PlayerAction
{
    public string Id;
    public int ShieldDamage;
    public int Shield;
    public string GemScript;
    public string AttackingPlayerId;
    public Vector2Int? Position;
    public GemTag? Tag;
    public HashSet<BuffTag> BuffTags;
}
