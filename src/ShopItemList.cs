using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The items on sale and the categories, in the order the shop shows them.
/// </summary>
[CreateAssetMenu(menuName = "Shop/ShopItemList")]
public class ShopItemList : ScriptableObject
{
    [SerializeField]
    private List<ShopCategoryEntry> shopCategories = new List<ShopCategoryEntry>();
    [SerializeField]
    private List<ItemScriptableObject> shopItems = new List<ItemScriptableObject>();

    public List<ShopCategoryEntry> ShopCategories => shopCategories;
    public List<ItemScriptableObject> ShopItems => shopItems;
}
