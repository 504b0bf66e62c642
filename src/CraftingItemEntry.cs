/// <summary>
/// A value type, so an entry read from a recipe or returned by CraftItem is a copy. Changing it
/// does not change the stored recipe.
/// </summary>
[System.Serializable]
public struct CraftingItemEntry
{
    public ItemScriptableObject Item;
    public int Qty;

    /// <summary>
    /// Creates an entry for the given item and quantity.
    /// </summary>
    /// <param name="item">Reference of <see cref="ItemScriptableObject"/> of this entry.</param>
    /// <param name="qty">Quantity of the <see cref="ItemScriptableObject"/> of this entry.</param>
    public CraftingItemEntry(ItemScriptableObject item, int qty)
    {
        Item = item;
        Qty = qty;
    }
}
