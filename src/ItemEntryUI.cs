/*
 * Inventory tile that shows an item icon and amount, follows live quantities from the item
 * collection and shows a new-item badge. The Item overload of Init makes a live tile whose amount
 * and button follow the collection; the other overload makes a static tile with a fixed amount.
 * Handlers set from outside receive the item and this tile's Refresh, so they can make the tile
 * re-read its quantity. Drag events are passed on to a parent ScrollRect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;

public class ItemEntryUI : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    [NotNull, SerializeField] protected Image itemImg = default;
    [NotNull, SerializeField] protected TextMeshProUGUI amount = default;
    [NotNull, SerializeField] private ItemCollection itemCollection = default;
    [NotNull, SerializeField] private UnlockableCollection unlockableCollection = default;
    [NotNull, SerializeField] private Image notification = default;
    [NotNull, SerializeField] private GameEvent gameEventNotificationItemChanged = default;

    protected Item item = default;
    private Button button = default;
    private Action<Item, Action> onClick = default;
    private Action<Item, Action> onPointerDown = default;
    private ScrollRect scrollRect = default;
    private bool showNotification = false;
    /// <summary>
    /// True for live tiles; when false, Refresh never touches the amount text or, for a found item,
    /// the button.
    /// </summary>
    private bool refreshQty = false;

    public Item Item => item;

    public bool IsSufficient
    {
        get 
        {
            // True only for a non-null item with a quantity above zero.
            return null == item ? false : item.ItemQty.Value > 0;
        }
    }

    public void Init(Item item, bool showNotification = true)
    {
        this.item = item;
        this.showNotification = showNotification;

        if (null != item)
        {
            itemImg.sprite = item.ItemObject.Icon;
        }

        button = GetComponent<Button>();
        // Drops the click handler from an earlier Init, so it must be set again after each Init.
        onClick = null;

        refreshQty = true;
        Refresh();
        RefreshNotification();
    }

    public void Init(ItemScriptableObject itemScriptableObject, int displayAmount)
    {
        item = null;
        showNotification = false;

        itemImg.sprite = itemScriptableObject.Icon;
        amount.text = displayAmount.ToString();
        refreshQty = false;
        button = GetComponent<Button>();

        Refresh();
    }

    public void Refresh()
    {
        if (null == item)
        {
            if(refreshQty)
            {
                // With no item, a live tile reads x 0, and the button is disabled in both modes.
                amount.text = string.Format("x {0}", 0);
            }
            
            button.interactable = false;
            return;
        }

        // The stored item is replaced with the collection's current copy by item id, so the shown
        // quantity is up to date; an id missing from the collection leaves the old item and text
        // as they were.
        var updatedItem = itemCollection.FindItem(item.ItemObject.ItemId);
        if (null != updatedItem)
        {
            item = updatedItem;
            if(refreshQty)
            {
                amount.text = string.Format("x {0}", item.ItemQty);
                button.interactable = item.ItemQty.Value > 0;
            }
        }
    }

    public void SetOnClickAction(Action<Item, Action> action)
    {
        this.onClick = action;
    }

    public void SetOnPointerDownAction(Action<Item, Action> action)
    {
        this.onPointerDown = action;
    }

    public void SetScrollRect(ScrollRect parentScrollRect)
    {
        scrollRect = parentScrollRect;
    }

    public void OnClick()
    {
        // Clears the new-item notification for this item id before the handler runs.
        Dispatcher.Dispatch(
            Singleton<Boot>.Instance.GameStore.notificationSimulationState,
            new NotificationClearUnlockables()
            {
                Topic = NotificationBadgeTopic.NEW_INVENTORY_ITEM,
                NotificationId = item.ItemObject.ItemId
            }
        );

        onClick?.Invoke(item, Refresh);
        gameEventNotificationItemChanged.Raise();
    }

    public void OnPointerDown()
    {
        onPointerDown?.Invoke(item, Refresh);
    }

    public void SetClickEnable(bool state)
    {
        // Disabling always wins; enabling holds only for an item with a quantity above zero, so
        // true with quantity 0 gives false.
        button.interactable = state ? (null == item ? false : item.ItemQty.Value > 0) : state;
    }

    public void RefreshNotification()
    {
        if (null != item)
        {
            // The badge shows only if the collection flags the item and this tile allows badges;
            // with no item the badge is left as it is.
            notification.gameObject.SetActive(unlockableCollection.ShowNotification(item.ItemObject.ItemId) && showNotification);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // This tile takes the drag events itself, so they are resent to the parent ScrollRect to
        // let the list still scroll.
        if (scrollRect)
        {
            scrollRect.SendMessage("OnDrag", eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (scrollRect)
        {
            scrollRect.SendMessage("OnEndDrag", eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (scrollRect)
        {
            scrollRect.SendMessage("OnBeginDrag", eventData);
        }
    }
}
