/*
 * Tests of the game's menus and progress systems (crafting, inventory, shop, achievements,
 * tutorial steps, notification badges, sign-in, screenshots and pets), each run against a started
 * Game. A test may pass a setup callback to Game.Start that builds prefabs or adds assets, then
 * builds UI components with private fields set by name, triggers clicks or calls, advances frames
 * with Host and asserts on held item counts. Tests that check what is kept call Application.Quit,
 * wait until the game stops playing, and Restart in the same folder, passing the same setup again
 * where one was used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetworkMessages;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobsMetaTests
{
    /// <summary>
    /// Reads through two private fields: the save system's notificationCollection, then its field
    /// named kind plus "Unlockables", so "crafting" reads craftingUnlockables.
    /// </summary>
    private static UnlockableCollection Unlockables(Game game, string kind) =>
        (UnlockableCollection)Fields.Get(Fields.Get(game.Scene.SaveSystem, "notificationCollection"), kind + "Unlockables");

    /// <summary>A shop offer beyond the example's, added to the shop and the game's items before the first frame.</summary>
    private static ItemScriptableObject Offer(Game g, string name, int gems, ItemScriptableObject bundle, int qty, string iap)
    {
        // The offer costs gems of the gem currency, gives qty of bundle, and has a 60-minute
        // cooldown; it shares the gold pouch's tag, and the shop test expects all its offers under
        // one category.
        var offer = g.Scene.Asset<ItemScriptableObject>(name, "itemId", "item." + name, "tags", new List<ObjectTag> { g.Scene.GoldPouch.GetTag() },
            "components", new List<BaseItemComponentScriptable> { Fields.New<ShopDataComponent>("cost", new CraftingItemEntry(g.Scene.GemCurrency, gems),
                "bundle", new CraftingItemEntry(bundle, qty), "coolDownMinutes", 60, "iapProductId", iap) });
        // Registered in both the database's shop list and the item system's private itemsInGame
        // list.
        g.Scene.Database.ShopItemList.ShopItems.Add(offer);
        ((List<ItemScriptableObject>)Fields.Get(g.Boot.ItemSystem, "itemsInGame")).Add(offer);
        return offer;
    }

    /// <summary>The crafting screen lists the recipe; its button crafts, and a second click without the inputs is refused.</summary>
    [Fact]
    public void CraftingFromTheScreenSpendsTheInputsAndIsRefusedWithout()
    {
        // Assigned inside the start callback, so it is built during the start and then serves as
        // the screen's row template.
        CraftingRecipeUI row = null;
        using var game = Game.Start(g =>
        {
            row = g.Prefab<CraftingRecipeUI>("unlockableCollection", Unlockables(g, "crafting"));
            // The row's item list holds only its own child CraftingItemUI.
            Fields.Set(row, "craftingItemUIList", new List<CraftingItemUI> { g.Child<CraftingItemUI>(row) });
        });
        var errors = new List<ErrorMessage>();
        // Collects every message raised on the shared "ErrorMessage" event, so a refusal can be
        // counted.
        game.Scene.Event<GameEventErrorMessage>("ErrorMessage").Event.AddListener(errors.Add);
        var screen = game.Build<CraftingRecipeCollectionUI>("craftingRecipeUIPrefab", row,
            "unlockableCraftingCollection", Unlockables(game, "crafting"), "rectTransformRegistry", game.Scene.Asset<RectTransformRegistry>("RectTransformRegistry"));
        screen.Show();
        var shown = screen.GetComponentInChildren<CraftingRecipeUI>();
        Assert.Equal("recipe.potion", shown.RecipeId);

        ((Button)Fields.Get(shown, "button")).onClick.Invoke();
        Host.Frames(2);
        // After one craft no herbs are held and two potions are.
        Assert.Equal((0, 2), (game.Held(game.Scene.Herb), game.Held(game.Scene.Potion)));
        Assert.Empty(errors);

        ((Button)Fields.Get(shown, "button")).onClick.Invoke();
        Host.Frames(2);
        // Counts are unchanged, so the second click spent and made nothing; the refusal shows only
        // as the single error.
        Assert.Equal((0, 2), (game.Held(game.Scene.Herb), game.Held(game.Scene.Potion)));
        Assert.Single(errors);
    }

    /// <summary>The inventory screen lists what is held; a missing key is bought with gems from the insufficient-resource popup.</summary>
    [Fact]
    public void TheInventoryListsItemsAndConvertsGemsForAMissingKey()
    {
        ItemEntryUI entry = null;
        using var game = Game.Start(g =>
        {
            entry = g.Prefab<ItemEntryUI>("unlockableCollection", Unlockables(g, "inventory"));
            // A Button is added to the entry prefab before the inventory screen is built from it.
            entry.gameObject.AddComponent<Button>();
        });
        var screen = game.Build<ItemInventoryUI>("entryItemPrefab", entry.transform, "unlockableCollection", Unlockables(game, "inventory"),
            "currencyTag", game.Scene.GoldPouch.GetTag());
        screen.Show();
        Assert.Equal(4, screen.GetComponentsInChildren<ItemEntryUI>().Length);
        Assert.Equal("4 / 8", ((TMPro.TextMeshProUGUI)Fields.Get(screen, "countDisplay")).text);

        // Replaces the private conversions list with one entry pairing the gem currency with the
        // key.
        Fields.Set(game.Boot.ItemConversion, "conversions",
            new List<(ItemScriptableObject, ItemScriptableObject, int)> { (game.Scene.GemCurrency, game.Scene.Key, 3) });
        var popup = game.Build<InsufficientResource>();
        // Asks for 2 keys paid in gem currency; OnPurchase then buys them without a button click.
        popup.Show(new ErrorMessage("error.key", "error.key.body"), game.Scene.GemCurrency, game.Scene.Key, 2);
        popup.OnPurchase();
        Host.Frames(2);

        // Two keys are now held, and 4 of the gem currency remain.
        Assert.Equal((2, 4), (game.Held(game.Scene.Key), game.Held(game.Scene.GemCurrency)));
    }

    /// <summary>The shop lists its offers by category; a free key is redeemed once per cooldown, a pouch is bought
    /// with gems, and a cash offer stays unpaid.</summary>
    [Fact]
    public void TheShopRedeemsAFreeItemSellsForGemsAndLeavesCashUnpaid()
    {
        ShopItemUi card = null;
        ShopCategoryUi category = null;
        using var game = Game.Start(g =>
        {
            // Free offer: 0 gems for one key, with no IAP product id.
            Offer(g, "freekey", 0, g.Scene.Key, 1, null);
            // Also 0 gems, but with an IAP product id, so it goes through its IAP button; the
            // final totals expect it to add nothing.
            Offer(g, "gemcrate", 0, g.Scene.GemCurrency, 50, "gems.50");
            category = g.Prefab<ShopCategoryUi>();
            // The card's error table maps only the already-redeemed code, whose title id the last
            // assertion matches.
            card = g.Prefab<ShopItemUi>("errorMessages", new Dictionary<ErrorCode, ErrorMessage>
                { [ErrorCode.Free_Item_Has_Been_Redeemed] = new ErrorMessage("error.redeemed", "") });
            ((Component)Fields.Get(card, "iapButton")).gameObject.AddComponent<Button>();
        });
        var errors = new List<ErrorMessage>();
        game.Scene.Event<GameEventErrorMessage>("ErrorMessage").Event.AddListener(errors.Add);
        var shop = game.Build<ShopUi>("createShopCategoryPrefab", category.gameObject, "createShopItemPrefab", card.gameObject);
        Host.Frame();
        // Exactly one category is expected; its cards are keyed by item id for the clicks below.
        var cards = shop.GetComponentsInChildren<ShopCategoryUi>().Single().GetComponentsInChildren<ShopItemUi>().ToDictionary(c => c.ShopItem.Id);
        Assert.Equal(new[] { "item.freekey", "item.gemcrate", "item.goldpouch" }, cards.Keys.OrderBy(id => id));

        cards["item.freekey"].OnFreeButtonClicked();
        // A second redemption inside the 60-minute cooldown is expected to raise the redeemed
        // error.
        cards["item.freekey"].OnFreeButtonClicked();
        cards["item.goldpouch"].OnGemBuyButtonClicked();
        ((Component)Fields.Get(cards["item.gemcrate"], "iapButton")).GetComponent<Button>().onClick.Invoke();
        Host.Frames(2);

        // Expected totals: 1 key from the one redemption, 5 gems and 200 gold.
        Assert.Equal((1, 5, 200), (game.Held(game.Scene.Key), game.Held(game.Scene.GemCurrency), game.Held(game.Scene.Gold)));
        Assert.Equal("error.redeemed", errors.Single().ErrorTitleId);
    }

    /// <summary>A won battle completes the win achievement; its row's claim pays the reward.</summary>
    [Fact]
    public void WinningABattleCompletesAnAchievementWhoseRowClaimsTheReward()
    {
        using var game = Game.Start();
        // Single throws unless exactly one achievement has the scene's WinBattle as its object.
        var achievement = game.Store.AchievementCollection.Achievements.Single(a => a.AchievementObject == game.Scene.WinBattle);
        Assert.Equal(AchievementStatusEnum.STARTED, achievement.StatusProperty.Value);

        game.WinBattle();
        Assert.Equal(AchievementStatusEnum.COMPLETED, achievement.StatusProperty.Value);
        var row = game.Build<AchievementEntryUI>();
        ((Component)Fields.Get(row, "itemEntry")).gameObject.AddComponent<Button>();
        row.Init(achievement, Color.white);
        // The claim button is enabled once the achievement is completed.
        Assert.True(((Button)Fields.Get(row, "claimButton")).interactable);
        row.OnClaim();
        Host.Frames(2);

        Assert.Equal(AchievementStatusEnum.REWARDED, achievement.StatusProperty.Value);
        // The claimed reward leaves 110 gold held.
        Assert.Equal(110, game.Held(game.Scene.Gold));
    }

    /// <summary>A tutorial step completes once its condition holds (a battle won), and the next start keeps it done.</summary>
    [Fact]
    public void ATutorialStepCompletesWhenItsConditionHoldsAndStaysDone()
    {
        // Passed to both Start and Restart, so the step with its battle-win condition is
        // registered in each game and Single finds it both times.
        void Step(Game g) => ((List<FtueScriptableObject>)Fields.Get(g.Boot.FtueSystem, "allFtues")).Add(g.Scene.Asset<FtueScriptableObject>("FirstWin",
            "ftueId", "ftue.first-win", "conditions", new List<BaseFtueConditionScriptable> { Fields.New<FtueConditionBattleWin>("achievementObject", g.Scene.WinBattle) }));
        using var game = Game.Start(Step);
        var completed = new List<string>();
        // Records the id of each step that completes.
        game.Store.FtueCollection.OnFtueComplete.AddListener(completed.Add);
        Assert.Equal(FtueStatusEnum.STARTED, game.Store.FtueCollection.Ftues.Single().Status);

        game.WinBattle();
        Assert.Equal(new[] { "ftue.first-win" }, completed);

        // The quit saves; Until waits for isPlaying to drop and fails with the message if it does
        // not.
        Application.Quit();
        game.Until(() => !Application.isPlaying, "the quit's save did not finish");
        game.Restart(Step);
        // The restarted game's step reads COMPLETED from the save.
        Assert.Equal(FtueStatusEnum.COMPLETED, game.Store.FtueCollection.Ftues.Single().Status);
    }

    /// <summary>A completed achievement lights its badge; with free keys redeemed, a pause schedules their reminder.</summary>
    [Fact]
    public void BadgesCountWhatIsNewAndAPauseSchedulesTheFreeKeysReminder()
    {
        ItemScriptableObject freeKeys = null;
        using var game = Game.Start(g => freeKeys = Offer(g, "freekey", 0, g.Scene.Key, 1, null));
        // The badge watches NEW_ACHIEVEMENT_CLAIM; after the win its amount text reads "1".
        var badge = game.Build<NotificationBadgeUI>("topics", NotificationBadgeTopic.NEW_ACHIEVEMENT_CLAIM);
        game.WinBattle();
        Assert.Equal("1", ((TMPro.TextMeshProUGUI)Fields.Get(badge, "amount")).text);

        ((ShopItemCollection)Fields.Get(game.Scene.SaveSystem, "shopItemCollection")).RedeemFreeItem(freeKeys.ItemId, _ => { }, _ => { });
        // The manager gets the free-keys offer and an empty set of localization keys for the
        // FreeItem group.
        var manager = game.Build<MppNativeNotificationManager>("freeKeysItem", freeKeys, "localizationKeysDict",
            new Dictionary<MppNativeNotificationGroup, NativeNotificationLocalizationKeys> { [MppNativeNotificationGroup.FreeItem] = new NativeNotificationLocalizationKeys() });
        Assert.True(manager.IsInitialized);
        // Pausing schedules the reminder; the one with id 2 is expected between 59 and 61 minutes
        // from now, around the offer's 60-minute cooldown.
        Host.Pause(true);

        var reminder = UTNotifications.Manager.Instance.Scheduled.Single(n => n.id == 2);
        Assert.InRange(reminder.triggerDateTime, System.DateTime.Now.AddMinutes(59), System.DateTime.Now.AddMinutes(61));
    }

    /// <summary>An awarded pet lights the badge of its mana's new-pet topic, which still shows after the next start.</summary>
    [Fact]
    public void AnAwardedPetLightsItsManasBadgeAcrossARestart()
    {
        using var game = Game.Start();
        // Reused after the restart: it maps Sprout's mana to NEW_PET_MANA_RED in the private
        // manaPetTopics table, then builds a badge for that topic and returns its amount text.
        static TMPro.TextMeshProUGUI ShowTheBadgeOfSproutsMana(Game game)
        {
            var notifications = Rules.Field<NotificationCollection>(game.Scene.SaveSystem, "notificationCollection");
            Rules.Field<Dictionary<ManaScriptableObject, NotificationBadgeTopic>>(notifications, "manaPetTopics")[game.Scene.Sprout.abilityLoadout.Mana] =
                NotificationBadgeTopic.NEW_PET_MANA_RED;
            return (TMPro.TextMeshProUGUI)Fields.Get(game.Build<NotificationBadgeUI>("topics", NotificationBadgeTopic.NEW_PET_MANA_RED), "amount");
        }
        var amount = ShowTheBadgeOfSproutsMana(game);

        // Awards the pet by dispatching straight to the notification state.
        Dispatcher.Dispatch(game.Store.notificationSimulationState, new NotificationAwardPet { PetId = game.Scene.Sprout.Guid });
        Assert.Equal("1", amount.text);

        Application.Quit();
        game.Until(() => !Application.isPlaying, "the quit's save did not finish");
        game.Restart();
        // The count of 1 comes back from the save, since the mapping and badge are built anew.
        Assert.Equal("1", ShowTheBadgeOfSproutsMana(game).text);
    }

    /// <summary>The start tries the Google Play sign-in, which is refused, and loads on; its button stays off.</summary>
    [Fact]
    public void TheStartTriesGooglePlaySignInAndLoadsWhenRefused()
    {
        // Console output is captured in a StringWriter so the start's log can be searched; finally
        // restores it even when an assertion throws.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            using var game = Game.Start();
            Assert.Contains("Google Play Authenticated", log.ToString());
            Assert.Contains("isSuccess: False", log.ToString());
            // The refused sign-in leaves the button not interactable.
            Assert.False(((Button)Fields.Get(game.Build<GPGSButtonUi>(), "button")).interactable);
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    /// <summary>F9 hands ScreenCapture the first screenshot file name not yet in the working folder.</summary>
    [Fact]
    public void F9TakesAScreenshotUnderTheFirstFreeName()
    {
        // Console output and the working directory are process-wide, so both are saved here and
        // restored in finally.
        var (console, folder) = (Console.Out, Environment.CurrentDirectory);
        var log = new StringWriter();
        using var game = Game.Start();
        try
        {
            // The working folder becomes the game's folder, so the files the screenshot checks for
            // are there.
            Environment.CurrentDirectory = game.Folder;
            // An empty screenshot1.png takes the first name, so the expected name is
            // screenshot2.png.
            File.WriteAllText("screenshot1.png", "");
            game.Build<HighresScreenshot>();
            Host.Frame();
            // Capture starts after the component's first frame, so the log holds only what follows
            // F9.
            Console.SetOut(log);
            Host.PressKey(KeyCode.F9);
            Host.Frame();
        }
        finally
        {
            Console.SetOut(console);
            Environment.CurrentDirectory = folder;
        }
        // Checked after finally, once the console and folder are restored.
        Assert.Contains("Screenshot: screenshot2.png", log.ToString());
    }

    /// <summary>Releasing the equipped pet leaves its mana's slot and ability to the pet that remains.</summary>
    [Fact]
    public void ReleasingTheEquippedPetEquipsTheOtherPetOfItsMana()
    {
        using var game = Game.Start();
        var pets = game.Scene.PetCollection;
        var starter = pets.Pets.Single();
        // Starts a capture spending a herb; Subscribe runs it and two frames let the new pet
        // arrive.
        pets.OnCapture(starter, game.Scene.Herb).Subscribe();
        Host.Frames(2);
        var tamed = pets.Pets.Single(p => p != starter);
        pets.OnEquip(tamed);
        // Equipping puts the tamed pet in the Pet1 reference.
        Assert.Same(tamed, game.Scene.Pet1.Reference.Value);

        pets.OnRelease(tamed);
        Host.Frames(2);

        // With the tamed pet released, the starter is back in Pet1, equipped, and only its ability
        // loadout is listed.
        Assert.Same(starter, game.Scene.Pet1.Reference.Value);
        Assert.True(pets.IsEquipped(starter));
        Assert.Contains(starter.AbilityLoadout, game.Store.AbilityLoadoutData.AbilityLoadout);
        Assert.DoesNotContain(tamed.AbilityLoadout, game.Store.AbilityLoadoutData.AbilityLoadout);
    }
}
