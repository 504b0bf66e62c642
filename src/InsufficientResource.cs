/*
 * Popup shown when the player lacks an item: it displays a localized error and the cost of
 * converting one item into another, then either requests the conversion from the server or opens
 * the shop. Show stores the items, amount and cost that OnPurchase later uses and switches the
 * game to UI state. OnClose switches back to world state.
 */
using JetBrains.Annotations;
using Networking;
using NetworkMessages;
using UniRx;
using UnityEngine;
using TMPro;

public class InsufficientResource : MonoBehaviour
{
    [NotNull, SerializeField] private ItemCollection itemCollection = default;
    [NotNull, SerializeField] private PetCollection petCollection = default;

    [NotNull, SerializeField] private UIPopup popup = default;
    [NotNull, SerializeField] private TextMeshProUGUI header = default;
    [NotNull, SerializeField] private TextMeshProUGUI body = default;

    [NotNull, SerializeField] private UnityEngine.UI.Image costIcon = default;
    [NotNull, SerializeField] private TextMeshProUGUI cost = default;

    [NotNull, SerializeField] private GameEvent gameEventUIShowShopPanel = default;
    [NotNull, SerializeField] private GameEvent gameEventPurchasedInsufficientItem = default;
    
    private ItemScriptableObject fromItem = default;
    private ItemScriptableObject toItem = default;
    private int requiredAmount = default;
    private int conversionCost = default;
    public void Show(ErrorMessage message, ItemScriptableObject fromItem, ItemScriptableObject toItem, int qty)
    {
        this.fromItem = fromItem;
        this.toItem = toItem;
        this.requiredAmount = qty;

        this.header.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(message.ErrorTitleId);
        this.body.text =Singleton<LocalizationManager>.Instance.GetLocalizedText(message.ErrorBodyId);

        var fromLocalItem = Singleton<Boot>.Instance.ItemSystem.GetItem(fromItem.ItemId);
        // Icon and cost are set only when the source item is known locally; otherwise
        // conversionCost keeps its earlier value.
        if(fromLocalItem != null)
        {
            this.costIcon.sprite = fromLocalItem.Icon;
            
            this.conversionCost = Singleton<Boot>.Instance.ItemConversion.GetCost(fromItem, toItem, qty);
            this.cost.text = this.conversionCost.ToString();
        }

        Singleton<GameStateManager>.Instance.ChangeUIState();
        popup.Show();
    }

    public void OnClose()
    {
        popup.Hide();
        Singleton<GameStateManager>.Instance.ChangeWorldState();
    }

    public void OnCancel()
    {
        OnClose();
    }

    public void OnPurchase()
    {
        // The check uses the cost computed in Show, counted in fromItem, while the request sends
        // the required amount of toItem.
        if(itemCollection.HasEnough(fromItem.ItemId, conversionCost))
        {
            GameServer.GetPlayerService().RequestItemConverson(fromItem.ItemId, toItem.ItemId, requiredAmount)
                .Subscribe(message =>
                {
                    // After the server answers, items are reloaded with the purchased event raised
                    // as the refresh callback, and pets are reloaded too.
                    itemCollection.Refresh(gameEventPurchasedInsufficientItem.Raise);
                    petCollection.Refresh(null);
                });
        }
        else
        {
            gameEventUIShowShopPanel.Raise();
        }

        // The popup closes right away in both branches, without waiting for the server reply.
        OnClose();
    }
}
