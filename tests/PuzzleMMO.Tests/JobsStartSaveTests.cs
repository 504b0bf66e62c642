using System.IO;
using NetworkMessages;
using PuzzleMMOServer;
using UnityEngine;
using Xunit;

public class JobsStartSaveTests
{
    /// <summary>A save in the old per-key format: 5 xp in the Meadow and 42 gold, the rest empty.</summary>
    private static void SaveAnOldPerKeySave()
    {
        DataSerializationHelper.Save(new PlayerTable { PlayerData = new PlayerData { Xp = 5, CurrentZoneName = "Meadow" } }, PlayerTable.SaveKey);
        DataSerializationHelper.Save(new ItemInventory { Inventory = { new ItemInventoryEntry("item.gold", 42) } }, ItemInventory.SaveKey);
        DataSerializationHelper.Save(new PetInventory(), PetInventory.SaveKey);
        DataSerializationHelper.Save(new AchievementProgress(), AchievementProgress.SaveKey);
        DataSerializationHelper.Save(new FtueProgress(), FtueProgress.SaveKey);
        DataSerializationHelper.Save(new SpawnedChest(), SpawnedChest.SaveKey);
        DataSerializationHelper.Save(new SpawnDictionary(), SpawnProgress.SaveKey);
        DataSerializationHelper.Save(new RedeemedFreeItems(), RedeemedFreeItems.SaveKey);
        DataSerializationHelper.Save(new CollectibleState(), CollectibleState.SaveKey);
    }

    /// <summary>An old per-key save is migrated into the protobuf save at the start, and loaded.</summary>
    [Fact]
    public void StartMigratesAnOldSaveAndLoadsIt()
    {
        using var game = Game.Start(_ => SaveAnOldPerKeySave());

        Assert.Equal(42, game.Held(game.Scene.Gold));
        Assert.False(File.Exists(Path.Combine(game.Folder, ItemInventory.SaveKey + DataSerializationHelper.extension)));
        Assert.True(File.Exists(Path.Combine(game.Folder, Database.SaveFileName)));
        Assert.Equal("player.hero", game.Scene.Player.Reference.Value.PlayerObject.Guid);
        Assert.Single(game.Scene.PetCollection.Pets);
    }

    /// <summary>The back key quits, which saves; the next start in the same folder loads what was saved.</summary>
    [Fact]
    public void QuitSavesAndTheNextStartLoadsIt()
    {
        using var game = Game.Start();
        game.Scene.ItemCollection.FindItem(game.Scene.Gold.ItemId).ItemQty.Value = 77;

        Host.PressKey(KeyCode.Escape);
        game.Until(() => !Application.isPlaying, "the back key's quit did not finish");
        Assert.True(File.Exists(Path.Combine(game.Folder, Database.SaveFileName)));

        game.Restart();
        Assert.Equal(77, game.Held(game.Scene.Gold));
    }

    /// <summary>A migration whose new save cannot be written leaves the old per-key save in place.</summary>
    [Fact]
    public void AMigrationThatCannotWriteKeepsTheOldSave()
    {
        using var game = Game.Start();
        SaveAnOldPerKeySave();
        var saveFile = Path.Combine(game.Folder, Database.SaveFileName);
        File.Delete(saveFile);
        Directory.CreateDirectory(saveFile); // the new save cannot be written there

        Assert.ThrowsAny<System.Exception>(() => ProtobufDataConverter.CheckAndConvert());

        Assert.True(File.Exists(Path.Combine(game.Folder, ItemInventory.SaveKey + DataSerializationHelper.extension)));
    }
}
