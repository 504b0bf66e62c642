/*
 * Shows one shop offer (a bundle with its icon, quantity and cost) and runs whichever purchase
 * path the offer needs: store purchase, gem purchase, or a free item with a cooldown. Setup must
 * run first, because every handler reads ShopItem and the tooltip it stores. List entries are
 * given a shared overlay instance, and confirming copies the offer into that overlay. Each
 * purchase path calls ShopItemCollection with success and error callbacks. On success it records
 * the icon's RectTransform in the registry and dispatches a NotificationItemBought. Drag events
 * are passed on to the parent ScrollRect so the list still scrolls.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using NetworkMessages;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopItemUi : SerializedMonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    [SerializeField]
    private Image shopItemIcon;
    [SerializeField]
    private TextMeshProUGUI shopitemObtainedItemQuantityText;
    [SerializeField]
    private Image shopitemObtainedItemIcon;
    [SerializeField]
    private ShopItemCollection shopItemCollection;
    [SerializeField]
    private ItemCollection itemCollection;
    [SerializeField]
    private RectTransformRegistry rectTransformRegistry;

    [Header("Error")]
    [SerializeField]
    private GameEventErrorMessage gameEventErrorMessage;
    [SerializeField]
    private Dictionary<ErrorCode, ErrorMessage> errorMessages;
    [SerializeField]
    private Dictionary<PurchaseFailureReason, ErrorMessage> iapErrorMessages;

    [Header("Buy Button")]
    [SerializeField]
    private Button buyButton;
    [SerializeField]
    private IAPButton iapButton;
    [SerializeField]
    private TextMeshProUGUI shopItemGemCostText;
    [SerializeField]
    private TextMeshProUGUI shopItemCashCostText;

    [Header("Free Button")]
    [SerializeField]
    private Button freeButton;
    [SerializeField]
    private GameObject collectedButton;
    [SerializeField]
    private TextMeshProUGUI collectedTimerText;
    [SerializeField]
    private GameEvent gameEventFtueFreeItemCollected;

    [Header("Best Value Header")]
    [SerializeField]
    private GameObject bestValueHeaderGO;

    [Header("Popular Header")]
    [SerializeField]
    private GameObject popularHeaderGO;

    [Header("Promo")]
    [SerializeField]
    private GameObject promoValueGO;
    [SerializeField]
    private TextMeshProUGUI promoValueText;

    /// <summary>
    /// Shared detail view that OnConfirmButtonClicked fills. It is null on the overlay itself,
    /// because the overlay is set up without one.
    /// </summary>
    private ShopItemUi overlayShopItemUi;
    /// <summary>
    /// Subscription for the free-item countdown; RefreshFreeButton and OnDestroy dispose it so at
    /// most one timer ticks per instance.
    /// </summary>
    private IDisposable timerDisposable;
    private ToolTip toolTip;
    private ScrollRect scrollRect;

    public ShopUiItem ShopItem { get; private set; }

    /// <summary>
    /// Configures the buttons only when buyButton, shopItemGemCostText and iapButton are all
    /// assigned. An offer with a store product id uses the store button. An offer with a zero cost
    /// uses the free path. Otherwise the gem button is shown only when the cost item is the gem id;
    /// any other cost item leaves the buttons as they were.
    /// </summary>
    public void Setup(ShopUiItem shopItem, ToolTip toolTip, ScrollRect parentScrollRect = null, ShopItemUi overlayShopItemUi = null)
    {
        ShopItem = shopItem;
        this.overlayShopItemUi = overlayShopItemUi;
        this.toolTip = toolTip;
        scrollRect = parentScrollRect;
        shopItemIcon.sprite = shopItem.Icon;
        shopitemObtainedItemQuantityText.text = shopItem.ShopData.Bundle.Qty.ToString();
        shopitemObtainedItemIcon.sprite = shopItem.ShopData.Bundle.Item.Icon;

        if (buyButton && shopItemGemCostText && iapButton)
        {
            if (!string.IsNullOrEmpty(ShopItem.ShopData.IapProductId))
            {
                iapButton.buttonType = IAPButton.ButtonType.Consumable;
                iapButton.productId = ShopItem.ShopData.IapProductId;
                buyButton.gameObject.SetActive(false);
                iapButton.gameObject.SetActive(true);

                shopItemGemCostText.gameObject.SetActive(false);
                shopItemCashCostText.gameObject.SetActive(true);
            }
            else if (ShopItem.ShopData.Cost.Qty == 0)
            {
                iapButton.buttonType = IAPButton.ButtonType.Unknown;
                buyButton.gameObject.SetActive(false);
                RefreshFreeButton();
            }
            else
            {
                if (ShopItem.ShopData.Cost.Item.ItemId == Boot.Instance.ItemSystem.GemId)
                {
                    iapButton.buttonType = IAPButton.ButtonType.Unknown;
                    buyButton.gameObject.SetActive(true);
                    iapButton.gameObject.SetActive(false);

                    shopItemGemCostText.gameObject.SetActive(true);
                    shopItemCashCostText.gameObject.SetActive(false);
                    shopItemGemCostText.text = shopItem.ShopData.Cost.Qty.ToString();
                    
                    // The affordability tint is applied only when no overlay was passed, which is
                    // the case when the overlay instance itself is set up. If the player has 40
                    // gems and the cost is 50, the text turns the light red; with 50 gems it stays
                    // white.
                    if (overlayShopItemUi == null)
                    {
                        bool isAbleToBuy = itemCollection.FindItem(Boot.Instance.ItemSystem.GemId) != null &&
                                           !(itemCollection.FindItem(Boot.Instance.ItemSystem.GemId).ItemQty.Value <
                                             this.ShopItem.ShopData.Cost.Qty);
                        shopItemGemCostText.color = isAbleToBuy ? new Color32(255, 255, 255, 255) : new Color32(249, 157, 157, 255);
                    }
                }
            }
        }

        if (bestValueHeaderGO != null && popularHeaderGO != null)
        {
            bestValueHeaderGO.SetActive(shopItem.ShopData.BestValue);
            popularHeaderGO.SetActive(shopItem.ShopData.Popular);
        }

        if (promoValueGO != null && promoValueText != null)
        {
            promoValueGO.SetActive(shopItem.ShopData.PromoValue > 0);
            // The text is written even when the promo is zero; it is only hidden in that case.
            promoValueText.text = $"-{shopItem.ShopData.PromoValue}%";
        }
    }

    /// <summary>
    /// The stored time plus CoolDownMinutes decides availability. With a 60-minute cooldown and a
    /// redemption 45 minutes ago, the collected state shows and the countdown reads about 15
    /// minutes. An id that has never been redeemed shows the free button.
    /// </summary>
    private void RefreshFreeButton()
    {
        // Dispose any earlier countdown so that repeated refreshes never stack timers.
        timerDisposable?.Dispose();

        if (!shopItemCollection.RedeemedFreeItems.TryGetValue(ShopItem.Id, out DateTime nextFreeAt) ||
            nextFreeAt.AddMinutes(ShopItem.ShopData.CoolDownMinutes) <= DateTime.UtcNow)
        {
            freeButton.gameObject.SetActive(true);
            collectedButton.gameObject.SetActive(false);
        }
        else
        {
            freeButton.gameObject.SetActive(false);
            collectedButton.gameObject.SetActive(true);
    
            // Fires immediately, then every second, so the label is filled without a one-second
            // gap.
            timerDisposable = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                TimeSpan timeUntilNextFree;
                DateTime canBeFreeAt = shopItemCollection.RedeemedFreeItems[ShopItem.Id];
                canBeFreeAt = canBeFreeAt.AddMinutes(ShopItem.ShopData.CoolDownMinutes);
                timeUntilNextFree = canBeFreeAt.Subtract(DateTime.UtcNow);

                // Once the cooldown has passed, the collection is asked to refresh and this method
                // runs again. That run disposes this timer and shows the free button if the item
                // is available.
                if (timeUntilNextFree.TotalMinutes <= 0)
                {
                    shopItemCollection.Refresh(RefreshFreeButton);
                }

                collectedTimerText.text = TimeFormatter.GetShortHumanReadableTime(timeUntilNextFree) + " left";
            });
        }
    }

    [UsedImplicitly]
    public void OnFreeButtonClicked()
    {
        // Errors without an entry in errorMessages are ignored silently, here and in both purchase
        // paths.
        shopItemCollection.RedeemFreeItem(ShopItem.Id, lastRedeemedAt =>
        {
            rectTransformRegistry.ShopRectTransform[ShopItem.Id] = shopItemIcon.rectTransform();
            RefreshFreeButton();
            gameEventFtueFreeItemCollected.Raise();
            Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState, new NotificationItemBought
            {
                ObtainedItemObject = ShopItem.ShopData.Bundle.Item,
                BundleId = ShopItem.Id
            });
        }, error =>
        {
            if (errorMessages.ContainsKey(error))
            {
                gameEventErrorMessage.Raise(errorMessages[error]);
            }
        });
    }

    private void ToggleShow(bool isShow)
    {
        gameObject.SetActive(isShow);
    }

    private void OnDestroy()
    {
        timerDisposable?.Dispose();
    }

    [UsedImplicitly]
    public void OnConfirmButtonClicked()
    {
        // The overlay is set up without a scroll rect or overlay of its own, so drags on it are
        // not forwarded, and it applies the gem affordability tint itself.
        overlayShopItemUi.Setup(ShopItem, toolTip);
        overlayShopItemUi.ToggleShow(true);
    }

    /// <summary>
    /// On success this instance's GameObject is deactivated; only a mapped error code raises a
    /// message.
    /// </summary>
    public void OnGemBuyButtonClicked()
    {
        shopItemCollection.BuyGemItem(ShopItem.Id, () =>
        {
            rectTransformRegistry.ShopRectTransform[ShopItem.Id] = shopItemIcon.rectTransform();
            Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState, new NotificationItemBought
            {
                ObtainedItemObject = ShopItem.ShopData.Bundle.Item,
                BundleId = ShopItem.Id
            });
            ToggleShow(false);
        }, error =>
        {
            if (errorMessages.ContainsKey(error))
            {
                gameEventErrorMessage.Raise(errorMessages[error]);
            }
        });
    }

    [UsedImplicitly]
    public void OnCashBuySuccess(Product product)
    {
        shopItemCollection.BuyCashItem(ShopItem.Id, () =>
        {
            rectTransformRegistry.ShopRectTransform[ShopItem.Id] = shopItemIcon.rectTransform();
            Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState, new NotificationItemBought
            {
                ObtainedItemObject = ShopItem.ShopData.Bundle.Item,
                BundleId = ShopItem.Id
            });
            ToggleShow(false);
        }, error =>
        {
            if (errorMessages.ContainsKey(error))
            {
                gameEventErrorMessage.Raise(errorMessages[error]);
            }
        });
    }

    [UsedImplicitly]
    public void OnCashBuyFail(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogError(failureReason);

        if (iapErrorMessages.ContainsKey(failureReason))
        {
            gameEventErrorMessage.Raise(iapErrorMessages[failureReason]);
        }
    }

    [UsedImplicitly]
    public void OnShopItemClicked()
    {
        ItemScriptableObject item = ShopItem.ShopData.Bundle.Item;
        toolTip.ShowText(item.ItemName, item.ItemDescription, "");
        toolTip.SetTargetPosition(shopItemIcon.rectTransform());
    }

    /// <summary>
    /// Implementing the drag interfaces makes this object take drag events, so they are forwarded
    /// to keep the parent list scrollable; with no scroll rect they are dropped.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (scrollRect)
            scrollRect.SendMessage("OnDrag", eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (scrollRect)
            scrollRect.SendMessage("OnEndDrag", eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (scrollRect)
            scrollRect.SendMessage("OnBeginDrag", eventData);
    }
}
