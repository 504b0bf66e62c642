/*
 * One required-ingredient row of a crafting recipe. It shows the ingredient icon and an
 * owned/required count, and keeps that count live by subscribing to the matching inventory entry.
 * It exposes whether enough is owned. The owner injects the click and pointer-down actions, and
 * drag events are passed on to a parent ScrollRect so the list still scrolls when a drag starts on
 * a row.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CraftingItemUI : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
    
    [SerializeField]
    [NotNull]
    private ItemCollection itemCollection;

    [SerializeField]
    [NotNull]
    private TextMeshProUGUI qtyText;

    [SerializeField]
    [NotNull]
    private Image tick;
    
    [SerializeField]
    private Color insufficientQtyColor;

    [SerializeField]
    private Color sufficientQtyColor;

    [SerializeField]
    [NotNull]
    private Image itemIcon;

    private bool canCraft;

    private Action onPointerClickAction;

    private Action onPointerDownAction;

    private ScrollRect scrollRect;

    public bool CanCraft => this.canCraft;

    private void OnDisable()
    {
        // The quantity subscription ends here; after re-enabling, the count stays frozen until
        // SetItemAndQty is called again.
        this.compositeDisposable.Clear();
    }

    public void SetItemAndQty(CraftingItemEntry craftingItemEntry)
    {
        // Drops the subscription to any previous item so a reused row stops following it.
        this.compositeDisposable.Clear();
        this.itemIcon.sprite = craftingItemEntry.Item.Icon;

        var requiredQty = craftingItemEntry.Qty;

        // Matched by ItemObject reference; an ingredient missing from the collection counts as
        // zero owned.
        var item = this.itemCollection.Items.FirstOrDefault(
            itemEntry => itemEntry.ItemObject == craftingItemEntry.Item
        );

        if (item != null)
        {
            this.UpdateQty(item.ItemQty.Value, requiredQty);

            item.ItemQty
                .Subscribe(qty => { this.UpdateQty(qty, requiredQty); })
                .AddTo(this.compositeDisposable);
        }
        else
        {
            this.UpdateQty(0, requiredQty);
        }
    }

    private void UpdateQty(int currentQty, int requiredQty)
    {
        // Example: 3 owned and 5 required gives "3/5", canCraft false, the tick hidden and the
        // insufficient colour; 5 of 5 passes.
        this.canCraft = currentQty >= requiredQty;

        this.tick.gameObject.SetActive(this.canCraft);

        this.qtyText.text = $"{currentQty}/{requiredQty}";
        this.qtyText.color = canCraft ? this.sufficientQtyColor : this.insufficientQtyColor;
    }

    public void SetOnPointerClickAction(Action action)
    {
        this.onPointerClickAction = action;
    }

    public void SetOnPointerDownAction(Action action)
    {
        this.onPointerDownAction = action;
    }

    public void OnClick()
    {
        this.onPointerClickAction?.Invoke();
    }

    public void OnPointerDown()
    {
        this.onPointerDownAction?.Invoke();
    }

    public void SetScrollRect(ScrollRect parentScrollRect)
    {
        this.scrollRect = parentScrollRect;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (this.scrollRect)
        {
            // SendMessage calls the ScrollRect's own drag handler so it scrolls as if dragged
            // directly; with no ScrollRect set, the drag is ignored.
            this.scrollRect.SendMessage("OnDrag", eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (this.scrollRect)
        {
            this.scrollRect.SendMessage("OnEndDrag", eventData);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (this.scrollRect)
        {
            this.scrollRect.SendMessage("OnBeginDrag", eventData);
        }
    }
}
