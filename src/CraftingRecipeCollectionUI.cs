/*
 * Fills a scroll list with one row per crafting recipe, reusing pooled rows by index and spawning
 * more only when the recipe list outgrows them. A row's click crafts its recipe when every shown
 * ingredient is available and raises the insufficient-material error otherwise. A successful craft
 * stores the row's item RectTransform in the registry and plays the row's effect. It then rebuilds
 * every row to pick up new quantities and dispatches a crafted-item notification.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CraftingRecipeCollectionUI : MonoBehaviour
{
    [SerializeField]
    [NotNull]
    private CraftingRecipeCollection recipeCollection;

    [SerializeField]
    [NotNull]
    private CraftingRecipeUI craftingRecipeUIPrefab;

    [SerializeField]
    [NotNull]
    private RectTransform parent;

    [SerializeField]
    [NotNull]
    private ScrollRect scrollRect;

    [SerializeField]
    [NotNull]
    private TextMeshProUGUI countDisplay;

    [SerializeField]
    [NotNull]
    private ToolTip toolTip;

    [SerializeField]
    [NotNull]
    private GameEventErrorMessage gameEventErrorMessage;

    [SerializeField]
    [NotNull]
    private ErrorMessage insufficientMaterialErrorMessage;

    [SerializeField]
    [NotNull]
    private UnlockableCollection unlockableCraftingCollection;

    [SerializeField]
    [NotNull]
    private GameEvent gameEventNotificationCraftingChanged;

    [SerializeField]
    [NotNull]
    private RectTransformRegistry rectTransformRegistry;

    /// <summary>
    /// Rows are kept in spawn order, and row i shows recipe i. Rows are never removed, so if the
    /// recipe count falls, the extra rows keep their last data and stay active.
    /// </summary>
    private readonly IList<CraftingRecipeUI> craftingRecipeList = new List<CraftingRecipeUI>();

    public void Show()
    {
        // Points the shared ScrollRect at this list, then refreshes so the counts are current each
        // time the list opens.
        this.scrollRect.content = this.parent;
        this.parent.gameObject.SetActive(true);
        this.RefreshRecipes();
    }

    public void Hide()
    {
        this.parent.gameObject.SetActive(false);
    }

    private void RefreshRecipes()
    {
        for (var i = 0; i < this.recipeCollection.CraftingRecipes.Count; i++)
        {
            var recipeCollectionCraftingRecipe = this.recipeCollection.CraftingRecipes[i];
            CraftingRecipeUI craftingRecipeUI;
            if (i < this.craftingRecipeList.Count)
            {
                craftingRecipeUI = this.craftingRecipeList[i];
            }
            else
            {
                craftingRecipeUI = PoolManager.Spawn(this.craftingRecipeUIPrefab.transform, Vector3.zero,
                    Quaternion.identity, this.parent).GetComponent<CraftingRecipeUI>();
                craftingRecipeUI.transform.localPosition = Vector3.zero;
                craftingRecipeUI.transform.localScale = Vector3.one;
                this.craftingRecipeList.Add(craftingRecipeUI);
            }

            // Order matters: SetCraftingRecipeData activates the ingredient rows that
            // SetOnClickAction then reads to compute CanCraft and the button tint.
            craftingRecipeUI.SetTooltip(this.toolTip);
            craftingRecipeUI.SetCraftingRecipeData(recipeCollectionCraftingRecipe);
            craftingRecipeUI.SetScrollRect(this.scrollRect);
            // craftingRecipeUI and recipeCollectionCraftingRecipe are declared inside the loop, so
            // each closure keeps its own row and recipe; CanCraft is read at click time, not when
            // the action is built.
            craftingRecipeUI.SetOnClickAction(() =>
            {
                if (craftingRecipeUI.CanCraft)
                {
                    this.recipeCollection.RequestCraftRecipe(recipeCollectionCraftingRecipe.RecipeId, () =>
                        {
                            this.OnCraftSuccess(craftingRecipeUI);
                        },
                        this.OnCraftFail);
                }
                else
                {
                    this.OnCraftFail(NetworkMessages.ErrorCode.Crafting_Insufficient_Items);
                }
            });
            craftingRecipeUI.gameObject.SetActive(true);
        }

        // Shows the recipe count over the row count; after a refresh the row count is at least the
        // recipe count, e.g. "4 / 6" after the list shrinks from six.
        this.countDisplay.text = $"{this.recipeCollection.CraftingRecipes.Count} / {this.craftingRecipeList.Count}";
    }

    private void OnCraftSuccess(CraftingRecipeUI craftingRecipeUI)
    {
        // Keyed by recipe id; crafting the same recipe again overwrites the entry.
        rectTransformRegistry.CraftingRectTransform[craftingRecipeUI.RecipeId] = craftingRecipeUI.ItemRectTransform;
        craftingRecipeUI.OnCraftSuccess();
        RefreshRecipes();

        // The recipe is looked up again by id after the refresh; if it is no longer in the
        // collection, no notification is sent.
        var craftingRecipe = this.recipeCollection.CraftingRecipes.FirstOrDefault(recipe =>
            recipe.RecipeId == craftingRecipeUI.RecipeId);

        if (craftingRecipe != null)
        {
            Dispatcher.Dispatch<NotificationSimulation, NotificationAction>(
                Singleton<Boot>.Instance.GameStore.notificationSimulationState,
                new NotificationItemCraft()
                {
                    RecipeId = craftingRecipe.RecipeId, ItemObject = craftingRecipe.CraftedItem.Item
                });
        }
    }

    private void OnCraftFail(NetworkMessages.ErrorCode errorCode)
    {
        // The error code is not inspected; every failure shows the insufficient-material message.
        this.gameEventErrorMessage.Raise(this.insufficientMaterialErrorMessage);
    }
}
