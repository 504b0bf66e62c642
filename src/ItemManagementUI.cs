/*
 * Switches one panel between the inventory and crafting views, hiding one view before showing the
 * other and setting the title and tab graphics. OnShowInventory and OnShowCrafting set the mode
 * and then call Show.
 */
using UnityEngine;
using TMPro;
using JetBrains.Annotations;
using Sirenix.OdinInspector;

public class ItemManagementUI : MonoBehaviour
{
    private enum ManagementType
    {
        Inventory,
        Crafting
    }
    /// <summary>
    /// Starts as Inventory, the enum's first value, so Show before any tab choice opens the
    /// inventory.
    /// </summary>
    private ManagementType managementType;

    [NotNull, SerializeField] private ItemInventoryUI inventoryUI = default;

    [NotNull, SerializeField] private CraftingRecipeCollectionUI craftingUI = default;

    [NotNull, SerializeField] private TextMeshProUGUI titleScreen = default;

    [NotNull, SerializeField] private Transform inventoryTabOn = default;

    [NotNull, SerializeField] private Transform inventoryTabOff = default;

    [NotNull, SerializeField] private Transform craftingTabOn = default;

    [NotNull, SerializeField] private Transform craftingTabOff = default;

    public void Show()
    {
        switch (managementType)
        {
            case ManagementType.Inventory:

                // The other view is hidden first; each case turns on the on-graphic of the chosen
                // tab and the off-graphic of the other tab.
                craftingUI.Hide();
                inventoryUI.Show();

                titleScreen.text = "Inventory";
                inventoryTabOn.gameObject.SetActive(true);
                inventoryTabOff.gameObject.SetActive(false);
                craftingTabOn.gameObject.SetActive(false);
                craftingTabOff.gameObject.SetActive(true);
                break;

            case ManagementType.Crafting:

                inventoryUI.Hide();
                craftingUI.Show();

                // Titles are fixed literal strings for each view.
                titleScreen.text = "Crafting";
                inventoryTabOn.gameObject.SetActive(false);
                inventoryTabOff.gameObject.SetActive(true);
                craftingTabOn.gameObject.SetActive(true);
                craftingTabOff.gameObject.SetActive(false);
                break;
        }
    }

    public void OnShowInventory()
    {
        managementType = ManagementType.Inventory;
        Show();
    }

    public void OnShowCrafting()
    {
        managementType = ManagementType.Crafting;
        Show();
    }
}
