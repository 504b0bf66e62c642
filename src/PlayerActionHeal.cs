/*
 * Heal action data with an amount, an optional board position and buff tags.
 */
using System.Collections.Generic;

using UnityEngine;

public class PlayerActionHeal : PlayerAction
{
    public string Id;
    public int Heal;
    public Vector2Int? Position;

    public HashSet<BuffTag> BuffTags;
}
