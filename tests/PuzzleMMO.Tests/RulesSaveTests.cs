/*
 * Checks that the server's records come back unchanged after a save and a restart. The test
 * changes many records: it buys, crafts, redeems a free item, wins a battle, gives a pet
 * experience and disables a tutorial trigger. It then saves and renders the records as sorted text
 * with Records. After Game.Restart it renders them again and compares. Because the pouch asset is
 * rebuilt at every start, MakePouchFree must run again after the restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetworkMessages;
using UniRx;
using Xunit;

/// <summary>
/// The save: what the server's records hold when the game saves is what they hold after the next
/// start has loaded the save.
/// </summary>
public class RulesSaveTests
{
    /// <summary>Every saved field of the records that play changed (a login's own time left out).</summary>
    private static string Records(Game game)
    {
        var db = game.Boot.Database;
        // Traits are written as id:rating pairs joined by commas, in list order.
        string Traits(List<TraitData> traits) => string.Join(",", traits.Select(trait => trait.TraitId + ":" + trait.TraitRating));
        var lines = new List<string>();
        lines.AddRange(db.ItemInventory.Inventory.Select(entry => $"item {entry.ItemId} {entry.Qty}"));
        lines.AddRange(db.PetInventory.PetDictionary.Values.Select(pet =>
            $"pet {pet.PetId} {pet.PlayerObjectId} {pet.Level} {pet.ProgressionPoints} {pet.IsEquipped} {pet.TimesRerolled} {Traits(pet.BaseTraits)} {Traits(pet.Traits)}"));
        lines.AddRange(db.AchievementProgress.AchievementProgressionData.Select(data =>
            $"achievement {data.AchievementId} {data.Status} {data.Progress} {data.Level} {data.LastClaimedLevel} {data.StartTime} {data.ExpiryTime}"));
        lines.AddRange(db.FtueProgress.DisabledTriggers.Select(id => $"disabled trigger {id}"));
        // Redeem times use the round-trip "O" format, so the full time is compared.
        lines.AddRange(db.RedeemedFreeItems.RedeemedFreeItemsEntries.Select(entry => $"redeemed {entry.Key} {entry.Value:O}"));
        var player = db.PlayerTable.PlayerData;
        lines.Add($"player {player.Xp} {player.CurrentZoneName} {player.Position} {player.LastLogout}");
        // An ordinal sort makes the text independent of the order in which each collection
        // enumerates.
        lines.Sort(StringComparer.Ordinal);
        return string.Join("\n", lines);
    }

    private static ShopItemCollection Shop(Game game) => Rules.Field<ShopItemCollection>(game.Scene.SaveSystem, "shopItemCollection");

    /// <summary>The pouch as a free item with an hour's cooldown; the asset is built anew at each start.</summary>
    private static void MakePouchFree(Game game)
    {
        var shopData = game.Scene.GoldPouch.GetComponent<ShopDataComponent>();
        // A cost of 0 gems makes the pouch a free item, and the 60 minute cooldown blocks a second
        // redeem within the hour.
        Fields.Set(shopData, "cost", new CraftingItemEntry(game.Scene.GemCurrency, 0));
        Fields.Set(shopData, "coolDownMinutes", 60);
    }

    [Fact]
    public void WhatASaveHoldsTheNextStartLoads()
    {
        using var game = Game.Start();
        var scene = game.Scene;
        Shop(game).BuyGemItem(scene.GoldPouch.ItemId, () => { }, _ => { });
        Rules.Field<CraftingRecipeCollection>(scene.SaveSystem, "craftingRecipeCollection")
            .RequestCraftRecipe(scene.PotionRecipe.RecipeId, () => { }, _ => { });
        MakePouchFree(game);
        Shop(game).RedeemFreeItem(scene.GoldPouch.ItemId, _ => { }, _ => { });
        // Dispatching a won end of battle completes the win-battle achievement checked below.
        Dispatcher.Dispatch(game.Store.rootSimulationState, new BlockEndGame { IsWin = true });
        // Single also asserts that exactly one pet is held.
        var petId = game.Boot.Database.PetInventory.PetDictionary.Keys.Single();
        // Awards 30 of the Xp item to the pet, which the assert below expects as level 1 with 30
        // progression points.
        game.Boot.AwardSystem.AwardPetXp(Fields.New<RewardData>("itemObject", scene.Xp, "qty", 30), 1);
        Networking.GameServer.GetPlayerService().RequestFtueDisableTrigger("test.story").Subscribe();
        // The records are read right after saving, so they hold exactly what the save wrote.
        game.Store.SaveData();
        var saved = Records(game);
        Assert.Contains($"item {scene.Gold.ItemId} 300", saved);
        Assert.Contains($"achievement {scene.WinBattle.AchievementId} COMPLETED 1", saved);
        Assert.Contains("disabled trigger test.story", saved);
        Assert.Contains($"pet {petId} {scene.Sprout.Guid} 1 30", saved);

        game.Restart();

        // Every line, including the redeem times and the pet's traits, must match after the
        // restart's load.
        Assert.Equal(saved, Records(game));
        MakePouchFree(game);
        var answer = ErrorCode.Success;
        Shop(game).RedeemFreeItem(game.Scene.GoldPouch.ItemId, _ => { }, code => answer = code);
        // The redeem time survived the restart, so the cooldown still refuses a second redeem.
        Assert.Equal(ErrorCode.Free_Item_Has_Been_Redeemed, answer);
    }
}
