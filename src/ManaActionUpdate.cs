using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets a mana pool; Position and IncreaseInMana tell the visuals where the gain came from.
/// </summary>
public class ManaActionUpdate : ManaAction
{
    public string Id;
    public int Mana;
    public Vector2Int? Position;
    public int IncreaseInMana;
    public HashSet<BuffTag> BuffTags = new HashSet<BuffTag>();
}
