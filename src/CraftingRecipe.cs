/*
 * Serializable recipe: one crafted output entry plus a list of required input entries, keyed by a
 * generated id.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[Serializable]
public class CraftingRecipe
{
    [ReadOnly]
    public string RecipeId = Guid.NewGuid().ToString();
    public CraftingItemEntry CraftedItem;
    public List<CraftingItemEntry> RequiredItems = new List<CraftingItemEntry>();
}
