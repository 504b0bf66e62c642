/*
 * Builds the shop screen once save loading has completed. Each category from ShopItemCollection
 * gets a pooled category view, and each offer in it gets a pooled ShopItemUi wired to the shared
 * tooltip, scroll rect and overlay. Categories are cached by key so SnapTo can scroll to one.
 * While items are created, a free offer of the key item is remembered so ShowPrompt can later
 * point the first-time-user flow at it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ShopUi : MonoBehaviour
{

    [SerializeField, NotNull]
    private ShopItemCollection shopItemCollection;
    [SerializeField, NotNull]
    private RectTransform shopCategoryListRoot;
    [SerializeField, NotNull]
    private ToolTip toolTip;
    [SerializeField, NotNull]
    private ScrollRect scrollRect;

    [ValueDropdown(nameof(PlayerPrefKeys))]
    [SerializeField]
    private string playerPrefKey;

    [Header("Overlay")]
    [SerializeField]
    [NotNull] private ShopItemUi overlayShopItemUi;

    [Header("Prefabs")]
    [SerializeField]
    [NotNull] private GameObject createShopCategoryPrefab;
    [SerializeField]
    [NotNull] private GameObject createShopItemPrefab;

    /// <summary>
    /// Supplies the inspector dropdown for playerPrefKey.
    /// </summary>
    private List<string> PlayerPrefKeys =>
        Boot.Instance.GameStore.FtueCollection.AllFtuePlayerPrefKey;

    private Dictionary<string, ShopCategoryUi> shopCategoryListCache = new Dictionary<string, ShopCategoryUi>();
    /// <summary>
    /// Prompt action for the free key offer; stays null when no such offer exists, which makes
    /// ShowPrompt a no-op.
    /// </summary>
    private Action response;

    /// <summary>
    /// Within a category, offers are sorted by ascending bundle quantity, for example 10, 50, 100.
    /// Categories are ordered by the collection's rank for their key.
    /// </summary>
    private IOrderedEnumerable<KeyValuePair<string, List<ShopUiItem>>> OrganizeShopItems()
    {
        return shopItemCollection.ShopItems
                                 .ToDictionary(
                                     x => x.Key, x => x.Value.Select(
                                         item => new ShopUiItem(item))
                                                       .OrderBy(item => item.ShopData.Bundle.Qty)
                                                       .ToList())
                                 .ToList()
                                 .OrderBy(x => shopItemCollection.RankShopCategoryEntry(x.Key));
    }

    public void Show()
    {
        // Marks the tutorial key as seen, then rebuilds the layout at once so freshly spawned
        // views have correct sizes in this frame.
        Boot.Instance.GameStore.FtueCollection.SetKey(playerPrefKey, true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(shopCategoryListRoot);
    }

    [Button]
    private void Setup()
    {
        foreach (KeyValuePair<string, List<ShopUiItem>> shopCategoryPair in OrganizeShopItems())
        {
            string shopCategoryKey = shopCategoryPair.Key;
            List<ShopUiItem> shopItemList = shopCategoryPair.Value;

            ShopCategoryUi shopCategoryUi =
                PoolManager.Spawn(createShopCategoryPrefab.transform, shopCategoryListRoot).GetComponent<ShopCategoryUi>();

            shopCategoryUi.Setup(shopItemCollection.ShopCategoryEntries[shopCategoryKey]);
            shopCategoryListCache[shopCategoryKey] = shopCategoryUi;

            foreach (ShopUiItem shopUiItem in shopItemList)
            {
                ShopItemUi shopItemUi = PoolManager.Spawn(createShopItemPrefab.transform, shopCategoryUi.transform)
                                                   .GetComponent<ShopItemUi>();
                
                shopItemUi.Setup(shopUiItem, toolTip, scrollRect, overlayShopItemUi);
                shopCategoryUi.AddItem(shopItemUi);
                SetFtueTrigger(shopItemUi);
            }
        }
    }

    public void SnapTo(ObjectTag objectTag)
    {
        // Unknown tags are ignored.
        if (!shopCategoryListCache.ContainsKey(objectTag.TagName))
        {
            return;
        }

        RectTransform shopCategoryRectTransform = shopCategoryListCache[objectTag.TagName].rectTransform();

        // Canvases are updated first so world positions reflect the current layout. The offset
        // places the category's pivot at the scroll view's origin.
        Canvas.ForceUpdateCanvases();
        shopCategoryListRoot.anchoredPosition =
            (Vector2)scrollRect.transform.InverseTransformPoint(shopCategoryListRoot.position)
          - (Vector2)scrollRect.transform.InverseTransformPoint(shopCategoryRectTransform.position);
    }

    private void SetFtueTrigger(ShopItemUi shopItemUi)
    {
        ShopDataComponent shopData = shopItemUi.ShopItem.ShopData;

        // Only a zero-cost key bundle qualifies; if several do, the last one spawned wins.
        if (shopData.Bundle.Item.ItemId == Boot.Instance.ItemSystem.KeyId && shopData.Cost.Qty == 0)
        {
            response = () => { shopItemUi.GetComponent<FtueButton>().ShowPrompt(); };
        }
    }

    public void ShowPrompt()
    {
        response?.Invoke();
    }

    private void Awake()
    {
        if (Boot.Instance.SaveSystem.IsLoadingCompleted.Value)
        {
            Setup();
        }
        else
        {
            // AddTo(this) ties the subscription to this GameObject's lifetime.
            Boot.Instance.SaveSystem.IsLoadingCompleted.Subscribe(
                isComplete =>
                {
                    if (isComplete)
                    {
                        Setup();
                    }
                })
                .AddTo(this);
        }
    }
}

/// <summary>
/// Snapshot of an item's name, id, icon and shop data, taken when OrganizeShopItems runs.
/// </summary>
public struct ShopUiItem
{
    public readonly string Name;
    public readonly string Id;
    public readonly Sprite Icon;
    public readonly ShopDataComponent ShopData;
    public readonly ItemScriptableObject Item;

    public ShopUiItem(ItemScriptableObject itemScriptableObject)
    {
        Name = itemScriptableObject.ItemName;
        Id = itemScriptableObject.ItemId;
        Icon = itemScriptableObject.Icon;
        ShopData = itemScriptableObject.GetComponent<ShopDataComponent>();
        Item = itemScriptableObject;
    }
}
