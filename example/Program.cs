using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays Unity's part: loads the boot, world and battle scenes, runs frames until the game has
/// logged in and the world has loaded, taps the wolf (the player walks up and engages it), plays the
/// swap that the board hints by drag, and quits (which saves).
/// The save folder is UNITY_PERSISTENT_DATA_PATH, else &lt;temp&gt;/puzzlemmo-example; it is emptied first.
/// </summary>
public static class Program
{
    public static int Main()
    {
        var saveFolder = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(saveFolder))
        {
            saveFolder = Path.Combine(Path.GetTempPath(), "puzzlemmo-example");
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
        }
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
        UnityEngine.Random.InitState(7);

        var boot = BootScene.Build();
        var world = WorldScene.Build(boot);
        var battle = BattleScene.Build(boot);
        GemActionHint hint = null;
        Dispatcher.ActionEvent.AddListener((type, action) => hint = action as GemActionHint ?? hint);
        if (!Host.RunUntil(() => boot.Boot.App.IsLoaded.Value, 300)) return Fail("The game did not log in and load.");
        Console.WriteLine($"Logged in and loaded at frame {Time.frameCount}: player level {boot.Player.Level}, {boot.PetCollection.Pets.Count} pet.");
        if (!Host.RunUntil(() => world.IsInWorld, 600)) return Fail("The world did not load.");

        var wolf = boot.GameStore.characters.Get(world.SpawnPoint.SpawnPointEnemies.Single().PlayerId);
        Console.WriteLine($"In {world.Zone} at frame {Time.frameCount}; tap the wolf at {wolf.transform.position}.");
        world.Tap(wolf.transform.position);
        if (!Host.RunUntil(() => battle.IsIdle, 1200)) return Fail("The tap did not engage the wolf.");
        Console.WriteLine("Gems: R red, G green, B blue, Y yellow (every matched gem deals 2 damage to the enemy; red gems give fire mana, blue ones water).");
        var before = Print(boot, "Board at the start");

        if (!Host.RunUntil(() => hint != null, 600)) return Fail("The board gave no hint.");
        var gems = boot.GameStore.gemSimulationState.GemSimulations;
        var (from, to) = (gems[hint.HintId1].Position, gems[hint.HintId2].Position);
        Console.WriteLine($"The board hints a swap at frame {Time.frameCount}: drag from {from} to {to}.");
        battle.Drag(from, to);
        Host.Frame(); // the VisualController takes up the move's playback in the next frame
        if (!Host.RunUntil(() => battle.IsIdle || world.IsInWorld, 1200)) return Fail("The board did not come back to idle.");
        var after = Print(boot, "Board after the move");
        Console.WriteLine(before == after ? "The move did not change the board." : "The move changed the board.");

        Host.PressKey(KeyCode.Escape); // the Android back key: Boot quits
        if (!Host.RunUntil(() => !Application.isPlaying, 300)) return Fail("The quit did not go through.");
        Console.WriteLine($"Quit at frame {Time.frameCount}; the save is {Path.Combine(Application.persistentDataPath, PuzzleMMOServer.Database.SaveFileName)}");
        return before == after ? 1 : 0;
    }

    private static int Fail(string message)
    {
        Console.WriteLine(message);
        return 1;
    }

    /// <summary>Prints the visible rows, top row first, one letter per gem type, and the enemy's health.</summary>
    private static string Print(BootScene boot, string title)
    {
        var text = new StringBuilder();
        var config = boot.GameStore.BoardConfig;
        for (int y = config.Height - 1; y >= 0; y--)
        {
            for (int x = 0; x < config.Width; x++) text.Append(Letter(boot, x, y)).Append(' ');
            text.AppendLine();
        }
        Console.WriteLine($"{title} (frame {Time.frameCount}, turn {boot.GameStore.board.TotalTurns}):");
        Console.Write(text);
        Console.WriteLine($"Enemy {boot.Enemy.Reference.Value.PlayerObject.PlayerName}: health {boot.Enemy.CurrentHealth}/{boot.Enemy.MaxHealth}. " +
                          $"Player: health {boot.Player.CurrentHealth}/{boot.Player.MaxHealth}, shield {boot.Player.Shield}. " +
                          $"Fire mana {boot.GameStore.GetManaSimulation(boot.Fire).Mana}, water mana {boot.GameStore.GetManaSimulation(boot.Water).Mana}.");
        return text.ToString();
    }

    private static char Letter(BootScene boot, int x, int y) =>
        boot.GameStore.gemSimulationState[x, y]?.GemScript.name[0] ?? '.';
}
