/*
 * One recipe row: it shows the crafted item, binds the recipe's required items to a fixed set of
 * ingredient rows and derives CanCraft from them. SetCraftingRecipeData fills the rows and the
 * new-recipe badge. SetOnClickAction then wires the button and re-reads the active rows to set
 * CanCraft and dim the button. Clicking the button or opening either tooltip clears this recipe's
 * new-recipe notification and raises the changed event. Drags are passed to the parent ScrollRect,
 * as the ingredient rows do.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CraftingRecipeUI : UIBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    [SerializeField]
    [NotNull]
    private ItemUI itemUI;

    /// <summary>
    /// A fixed set of ingredient slots; when a recipe has more required items than slots, only as
    /// many as there are slots are shown and checked.
    /// </summary>
    [SerializeField]
    [NotNull]
    private List<CraftingItemUI> craftingItemUIList = new List<CraftingItemUI>();

    [SerializeField]
    [NotNull]
    private Button button;

    [FormerlySerializedAs("particleSystem")]
    [SerializeField]
    [NotNull]
    private ParticleSystem effectParticleSystem;

    [SerializeField]
    [NotNull]
    private UnlockableCollection unlockableCollection;

    [SerializeField]
    [NotNull]
    private GameEvent gameEventNotificationRecipeChanged;

    [SerializeField]
    [NotNull]
    private Image notification;

    private ToolTip toolTip;

    private bool canCraft;

    private string recipeId;

    private ScrollRect scrollRect;

    public string RecipeId => this.recipeId;

    public bool CanCraft => this.canCraft;

    public RectTransform ItemRectTransform => this.itemUI.rectTransform();

    /// <summary>
    /// Ends the click subscription; after re-enabling, the button does nothing until
    /// SetOnClickAction runs again.
    /// </summary>
    protected override void OnDisable()
    {
        this.compositeDisposable.Clear();
    }

    public void SetCraftingRecipeData(CraftingRecipe craftingRecipe)
    {
        this.recipeId = craftingRecipe.RecipeId;
        this.itemUI.SetItem(craftingRecipe.CraftedItem.Item.Icon, craftingRecipe.CraftedItem.Qty);
        this.itemUI.SetOnPointerClickAction(() =>
        {
            this.ShowCraftedItemTooltip(craftingRecipe.CraftedItem.Item, this.itemUI);
        });
        // Starts true and is ANDed with each shown ingredient, so a recipe with no required items
        // is craftable.
        this.canCraft = true;

        for (var i = 0; i < this.craftingItemUIList.Count; i++)
        {
            if (i < craftingRecipe.RequiredItems.Count)
            {
                var craftingItemUI = this.craftingItemUIList[i];
                var craftingRecipeRequiredItem = craftingRecipe.RequiredItems[i];
                craftingItemUI.SetItemAndQty(craftingRecipeRequiredItem);
                craftingItemUI.gameObject.SetActive(true);
                // Ingredient rows receive whatever scroll rect this row holds when this runs; a
                // later SetScrollRect does not reach them.
                craftingItemUI.SetScrollRect(this.scrollRect);
                // craftingItemUI and craftingRecipeRequiredItem are loop-local, so each slot's
                // tooltip shows its own ingredient.
                craftingItemUI.SetOnPointerClickAction(() =>
                {
                    this.ShowCraftingItemTooltip(craftingRecipeRequiredItem.Item, craftingItemUI);
                });
                this.canCraft = this.canCraft && craftingItemUI.CanCraft;
            }
            else
            {
                this.craftingItemUIList[i].gameObject.SetActive(false);
            }
        }

        this.RefreshNotification();
    }

    public void OnCraftSuccess()
    {
        this.effectParticleSystem.gameObject.SetActive(true);
        this.effectParticleSystem.Play();
    }

    public void SetOnClickAction(Action action)
    {
        // Clearing first leaves exactly one click handler after repeated calls on reused rows.
        this.compositeDisposable.Clear();
        this.button.onClick.AsObservable()
            .Subscribe(_ =>
            {
                // The action runs before the notification clear, whether or not the craft is
                // possible.
                action();
                this.UpdateNotification();
            }).AddTo(this.compositeDisposable);
        this.canCraft = true;

        // Recomputed from the active slots because this is called separately from
        // SetCraftingRecipeData; slots hidden after a longer earlier recipe are skipped.
        for (var i = 0; i < this.craftingItemUIList.Count; i++)
        {
            if (this.craftingItemUIList[i].gameObject.activeSelf)
            {
                this.canCraft = this.canCraft && this.craftingItemUIList[i].CanCraft;
            }
        }

        // Example: with one of two shown ingredients short, the alpha is 0.5; the button still
        // reacts, and the owner's action decides the outcome.
        this.button.targetGraphic.color = this.canCraft ? Color.white : new Color(1f, 1f, 1f, 0.5f);
    }

    public void SetTooltip(ToolTip toolTip)
    {
        this.toolTip = toolTip;
    }

    public void ShowCraftedItemTooltip(ItemScriptableObject itemObject, ItemUI itemUI)
    {
        // Without a tooltip nothing happens, including the notification clear.
        if (this.toolTip == null)
        {
            return;
        }

        this.toolTip.ShowText(itemObject.ItemName, itemObject.ItemDescription);
        this.toolTip.SetTargetPosition(itemUI.rectTransform());
        this.UpdateNotification();
    }

    public void ShowCraftingItemTooltip(ItemScriptableObject itemObject, CraftingItemUI craftingItemUI)
    {
        if (this.toolTip == null)
        {
            return;
        }

        this.toolTip.ShowText(itemObject.ItemName, itemObject.ItemDescription);
        this.toolTip.SetTargetPosition(craftingItemUI.rectTransform());
        this.UpdateNotification();
    }

    private void UpdateNotification()
    {
        // Clears the new-recipe badge for this recipe id through the notification state, then
        // raises the event so listeners can refresh; the badge image here changes only when
        // RefreshNotification runs.
        Dispatcher.Dispatch<NotificationSimulation, NotificationAction>(
            Singleton<Boot>.Instance.GameStore.notificationSimulationState,
            new NotificationClearUnlockables()
            {
                Topic = NotificationBadgeTopic.NEW_CRAFTING_RECIPE, NotificationId = this.recipeId
            });
        this.gameEventNotificationRecipeChanged.Raise();
    }

    public void RefreshNotification()
    {
        // Badge visibility comes entirely from the unlockable collection's answer for this recipe
        // id.
        this.notification.gameObject.SetActive(this.unlockableCollection.ShowNotification(this.recipeId));
    }

    public void SetScrollRect(ScrollRect parentScrollRect)
    {
        this.scrollRect = parentScrollRect;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (this.scrollRect)
        {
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
