/*
 * Fills a scrollable grid with pooled item tiles for the items the player holds, currency items
 * first, and shows a tooltip for the tile that is tapped or pressed. Show rebuilds the grid from
 * scratch each time, and Hide returns every tile to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using System.Linq;
using System;

public class ItemInventoryUI : MonoBehaviour
{
    [NotNull, SerializeField] private Transform entryItemPrefab = default;

    [NotNull, SerializeField] private Transform container = default;

    [NotNull, SerializeField] private ItemCollection itemCollection = default;

    [NotNull, SerializeField] private ScrollRect scrollRect = default;

    [NotNull, SerializeField] private TextMeshProUGUI countDisplay = default;

    [NotNull, SerializeField] private ToolTip toolTip = default;

    [NotNull, SerializeField] private UnlockableCollection unlockableCollection = default;
    [NotNull, SerializeField] private GameEvent gameEventNotificationItemChanged = default;
    private List<ItemEntryUI> entries = new List<ItemEntryUI>();

    [SerializeField] private List<ObjectTag> ignoreFilter = new List<ObjectTag>();
    [NotNull, SerializeField] private ObjectTag currencyTag = default;

    public void Show()
    {
        Cleanup();

        // Sets the container as the scroll content on each Show; a container that is not a
        // RectTransform gives null here.
        scrollRect.content = container as RectTransform;

        // Currency items go first, then all the others, each group in collection order.
        var items = itemCollection.Items.Where(x => x.ItemObject.ContainsTag(currencyTag)).ToList();
        for (var i = 0; i < items.Count; i++)
        {
            AddItem(items[i]);
        }

        for (var i = 0; i < itemCollection.Items.Count; i++)
        {
            if (!itemCollection.Items[i].ItemObject.ContainsTag (currencyTag))
            {
                AddItem(itemCollection.Items[i]);
            }
        }

        // Counts only the tiles shown: with two currencies and five other items, one at zero and
        // one ignored, it reads 5 / total.
        countDisplay.text = string.Format("{0} / {1}", entries.Count, Singleton<Boot>.Instance.ItemSystem.TotalItemsAvailable);
    }

    private void AddItem(Item item)
    {
        if (item.ItemObject.ContainsTag(ignoreFilter))
        {
            return;
        }

        // Items with zero quantity get no tile.
        if (item.ItemQty.Value > 0)
        {
            var entryItem = PoolManager.Spawn(entryItemPrefab, Vector3.zero, Quaternion.identity, container).GetComponent<ItemEntryUI>();
            entryItem.Init(item);
            // Position and scale are reset after parenting under the container.
            entryItem.transform.localPosition = Vector3.zero;
            entryItem.transform.localScale = Vector3.one;
            // Tap and press both open the tooltip.
            entryItem.SetOnClickAction(ShowTooltip);
            entryItem.SetOnPointerDownAction(ShowTooltip);
            entryItem.SetScrollRect(scrollRect);

            entries.Add(entryItem);
        }
    }

    public void Hide()
    {
        Cleanup();
    }

    private void Cleanup()
    {
        for (var i = 0; i < entries.Count; i++)
        {
            PoolManager.Despawn(entries[i].transform);
        }
        entries.Clear();
    }

    private void ShowTooltip(Item item, Action callback)
    {
        // Matches by reference to the Item the tile passes; with no matching tile no tooltip
        // opens, but the notification is still cleared.
        var selectedEntry = entries.FirstOrDefault(entry => entry.Item == item);
        if (null != selectedEntry)
        {
            toolTip.ShowText(item.ItemObject.ItemName, item.ItemObject.ItemDescription, "");
            toolTip.SetTargetPosition(selectedEntry.rectTransform());
        }

        Dispatcher.Dispatch(
            Singleton<Boot>.Instance.GameStore.notificationSimulationState,
            new NotificationClearUnlockables()
            {
                Topic = NotificationBadgeTopic.NEW_INVENTORY_ITEM,
                NotificationId = item.ItemObject.ItemId
            }
        );
        gameEventNotificationItemChanged.Raise();
    }
}
