/*
 * Category section of a shop: Setup writes the header text, and AddItem reparents an item view
 * under the list root and caches it by its shop item id.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;


public class ShopCategoryUi : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private TextMeshProUGUI categoryHeaderText;
    
    [NotNull]
    [SerializeField]
    private RectTransform shopItemListRoot;

    private Dictionary<string, ShopItemUi> shopItemUiListCache = new Dictionary<string, ShopItemUi>();
    
    public void Setup(string headerName)
    {
        categoryHeaderText.text = headerName;
    }
    
    public void AddItem(ShopItemUi shopItem)
    {
        shopItem.transform.SetParent(shopItemListRoot);
        // A repeated id replaces the cached entry, while the earlier view stays under the root.
        shopItemUiListCache[shopItem.ShopItem.Id] = shopItem;
    }
}
