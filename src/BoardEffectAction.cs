/*
 * Board effect data made of an id, board grid positions and a set of buff tags.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardEffectAction : IAction
{
    public string Id;
    public List<Vector2Int> Positions;
    public HashSet<BuffTag> BuffTags;
}
