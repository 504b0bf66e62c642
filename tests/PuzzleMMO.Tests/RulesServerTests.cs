/*
 * Asks the server's rules through the same client collections and screen cards the game uses, and
 * checks both the answer and the inventory afterwards. Gem buys and free redeems go through
 * ShopItemCollection with success and error callbacks, while pet requests go through the player
 * service's observables. Cash purchases and card closing go through a ShopItemUi built with its
 * fields set by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The server's rules, asked through the client collections as the screens ask: a refusal reports
/// its error code and leaves the inventory as it was.
/// </summary>
public class RulesServerTests
{
    /// <summary>
    /// The shop collection is read from the save system's private field, so it is the instance the
    /// game itself uses.
    /// </summary>
    private static ShopItemCollection Shop(Game game) => Rules.Field<ShopItemCollection>(game.Scene.SaveSystem, "shopItemCollection");

    [Fact]
    public void BuyingWithoutTheGemsIsRefused()
    {
        using var game = Game.Start();
        var answers = new List<ErrorCode>();

        // A success appends Success and a refusal appends its error code, so the list records all
        // three answers in order.
        for (int i = 0; i < 3; i++) Shop(game).BuyGemItem(game.Scene.GoldPouch.ItemId, () => answers.Add(ErrorCode.Success), answers.Add);

        // Two buys succeed and the third is refused, leaving gems at 0 and gold at 300, as the
        // second buy left them.
        Assert.Equal(new[] { ErrorCode.Success, ErrorCode.Success, ErrorCode.Inventory_Insufficient_Items }, answers);
        Assert.Equal(0, game.Qty(game.Scene.GemCurrency));
        Assert.Equal(300, game.Qty(game.Scene.Gold));
    }

    [Fact]
    public void APaidCashPurchaseGivesTheBundle()
    {
        using var game = Game.Start();
        var scene = game.Scene;
        // Giving the pouch a product id lets its card be bought for cash.
        Fields.Set(scene.GoldPouch.GetComponent<ShopDataComponent>(), "iapProductId", "gold.pouch");
        var card = BootScene.SceneObject<ShopItemUi>("ShopItem",
            "shopItemIcon", new GameObject("Icon").AddComponent<Image>(),
            "shopitemObtainedItemQuantityText", new GameObject("Qty").AddComponent<TextMeshProUGUI>(),
            "shopitemObtainedItemIcon", new GameObject("BundleIcon").AddComponent<Image>(),
            "shopItemCollection", Shop(game), "itemCollection", scene.ItemCollection,
            "rectTransformRegistry", scene.Asset<RectTransformRegistry>("RectTransformRegistry"),
            "gameEventErrorMessage", scene.Event<GameEventErrorMessage>("ErrorMessage"),
            "errorMessages", new Dictionary<ErrorCode, ErrorMessage>(),
            "iapErrorMessages", new Dictionary<PurchaseFailureReason, ErrorMessage>(),
            "buyButton", new GameObject("Buy").AddComponent<Button>(),
            "shopItemGemCostText", new GameObject("GemCost").AddComponent<TextMeshProUGUI>(),
            "shopItemCashCostText", new GameObject("CashCost").AddComponent<TextMeshProUGUI>());
        // The purchase button is connected to the card's success and failure handlers before it is
        // stored in the card.
        var iap = new GameObject("Iap").AddComponent<IAPButton>();
        iap.onPurchaseComplete.AddListener(card.OnCashBuySuccess);
        iap.onPurchaseFailed.AddListener(card.OnCashBuyFail);
        Fields.Set(card, "iapButton", iap);
        card.Setup(new ShopUiItem(scene.GoldPouch), null);
        var shown = new List<ErrorMessage>();
        // Any error message the card raises is collected, so a failed cash buy would show up here.
        scene.Event<GameEventErrorMessage>("ErrorMessage").Event.AddListener(shown.Add);
        Host.Frame();

        // The simulated purchase goes through the card's success handler, which has to grant the
        // bundle.
        iap.SimulatePurchase();

        Assert.Equal(200, game.Qty(scene.Gold));
        // Gold is 200 while gems stay at 10 and no error was shown.
        Assert.Equal(10, game.Qty(scene.GemCurrency));
        Assert.Empty(shown);
    }

    [Fact]
    public void AFreeItemIsGrantedAgainOnceItsCooldownHasPassed()
    {
        using var game = Game.Start();
        var pouch = game.Scene.GoldPouch;
        var shopData = pouch.GetComponent<ShopDataComponent>();
        Fields.Set(shopData, "cost", new CraftingItemEntry(game.Scene.GemCurrency, 0));
        Fields.Set(shopData, "coolDownMinutes", 60);
        var answers = new List<ErrorCode>();
        Shop(game).RedeemFreeItem(pouch.ItemId, _ => answers.Add(ErrorCode.Success), answers.Add);
        // Backdating the redeem by 61 minutes puts it past the 60 minute cooldown.
        game.Boot.Database.RedeemedFreeItems.RedeemedFreeItemsEntries[pouch.ItemId] = DateTime.UtcNow.AddMinutes(-61);

        Shop(game).RedeemFreeItem(pouch.ItemId, _ => answers.Add(ErrorCode.Success), answers.Add);

        Assert.Equal(new[] { ErrorCode.Success, ErrorCode.Success }, answers);
        // Both redeems were granted, and gold is 300.
        Assert.Equal(300, game.Qty(game.Scene.Gold));
    }

    [Fact]
    public void ReleasingAnUnknownPetIsRefused()
    {
        using var game = Game.Start();
        var pets = game.Boot.Database.PetInventory.PetDictionary.Count;
        var answer = ErrorCode.Success;

        // The request for an id the inventory does not hold answers with Invalid_Id.
        Networking.GameServer.GetPlayerService().RequestReleasePet("no-such-pet").Subscribe(message => answer = message.ErrorCode);

        Assert.Equal(ErrorCode.Invalid_Id, answer);
        Assert.Equal(pets, game.Boot.Database.PetInventory.PetDictionary.Count);
        // The pet count is unchanged and no essence was given.
        Assert.Equal(0, game.Qty(game.Scene.Essence));
    }

    [Fact]
    public void AGemPurchaseWhoseCounterIsNotOnScreenStillClosesItsCard()
    {
        ItemFly flyPrefab = null;
        using var game = Game.Start(g => flyPrefab = g.Prefab<ItemFly>());
        var registry = game.Scene.Asset<RectTransformRegistry>("RectTransformRegistry");
        // Flights go to counters that register themselves; no counter is on screen here.
        game.Build<ItemFlyManager>("rectTransformRegistry", registry, "itemFlyPrefab", flyPrefab);
        // The card is built with empty error message tables.
        var card = game.Build<ShopItemUi>("shopItemCollection", Shop(game), "itemCollection", game.Scene.ItemCollection,
            "rectTransformRegistry", registry, "errorMessages", new Dictionary<ErrorCode, ErrorMessage>(),
            "iapErrorMessages", new Dictionary<PurchaseFailureReason, ErrorMessage>());
        card.Setup(new ShopUiItem(game.Scene.GoldPouch), null);
        Host.Frame();

        // Buying with gems grants the gold, which has to fly to a counter that does not exist.
        card.OnGemBuyButtonClicked();

        Assert.Equal(200, game.Qty(game.Scene.Gold));
        // The card closes even though no counter was there for the flight.
        Assert.False(card.gameObject.activeSelf, "the bought card stayed open");
    }

    [Fact]
    public void ARollThatFindsNoTraitInTheEvolvedPoolLeavesThePetAsItWas()
    {
        // The evolved object has only its guid set, and the second starting inventory entry is
        // raised to a quantity of 5.
        using var game = Game.Start(g =>
        {
            var evolved = ScriptableObject.CreateInstance<PlayerObject>();
            Fields.Set(evolved, "guid", "pet.sprout.evolved");
            Fields.Set(g.Scene.Sprout, "evolvedPlayerObject", evolved);
            ((List<ItemInventoryEntry>)Fields.Get(g.Scene.Database, "startingInventory"))[1].Qty = 5;
        });
        var pet = game.Boot.Database.PetInventory.PetDictionary.Values.Single();

        Networking.GameServer.GetPlayerService().RequestRollTraitPet(pet.PetId).Subscribe(_ => { });

        // The pet keeps its object id and its reroll count of 0, and essence stays at 5, so the
        // failed roll changed nothing.
        Assert.Equal(("pet.sprout", 0, 5), (pet.PlayerObjectId, pet.TimesRerolled, game.Qty(game.Scene.Essence)));
    }
}
