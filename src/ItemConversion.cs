using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// What one unit of an item costs when paid in another item, for a missing resource.
/// </summary>
[CreateAssetMenu(menuName = "Systems/ItemConversion")]
public class ItemConversion : SerializedScriptableObject
{
    [SerializeField]
    private List<(ItemScriptableObject From, ItemScriptableObject To, int CostPerUnit)> conversions =
        new List<(ItemScriptableObject From, ItemScriptableObject To, int CostPerUnit)>();

    /// <summary>
    /// The cost in fromId of qty of toId; 0 when the pair can't be converted.
    /// </summary>
    public int GetCost(string fromId, string toId, int qty)
    {
        var conversion = conversions.FirstOrDefault(entry => entry.From.ItemId == fromId && entry.To.ItemId == toId);
        return conversion.CostPerUnit * qty;
    }

    public int GetCost(ItemScriptableObject fromItem, ItemScriptableObject toItem, int qty)
    {
        return GetCost(fromItem.ItemId, toItem.ItemId, qty);
    }
}
