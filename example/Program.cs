using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays Unity's part: loads the boot scene, runs frames until the game has logged in and loaded,
/// loads the battle scene and starts a battle, plays one swap by drag, and quits (which saves).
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
        if (!Host.RunUntil(() => boot.Boot.App.IsLoaded.Value, 300)) return Fail("The game did not log in and load.");
        Console.WriteLine($"Logged in and loaded at frame {Time.frameCount}: player level {boot.Player.Level}, {boot.PetCollection.Pets.Count} pet.");

        var battle = BattleScene.Build(boot);
        battle.Start(boot.Wolf);
        if (!Host.RunUntil(() => battle.IsIdle, 600)) return Fail("The board never became idle.");
        Console.WriteLine("Gems: R red, G green, B blue, Y yellow (every matched gem deals 2 damage to the enemy; red gems give fire mana, blue ones water).");
        var before = Print(boot, "Board at the start");

        if (!FindMatchingSwap(boot, out var from, out var to)) return Fail("No swap makes a match.");
        Console.WriteLine($"Drag from {from} to {to}.");
        battle.Drag(from, to);
        Host.Frame(); // the VisualController takes up the move's playback in the next frame
        if (!Host.RunUntil(() => battle.IsIdle, 1200)) return Fail("The board did not come back to idle.");
        var after = Print(boot, "Board after the move");
        Console.WriteLine(before == after ? "The move did not change the board." : "The move changed the board.");

        Application.Quit();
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

    /// <summary>The first swap of two neighbours after which three gems of one type line up.</summary>
    private static bool FindMatchingSwap(BootScene boot, out Vector2Int from, out Vector2Int to)
    {
        var config = boot.GameStore.BoardConfig;
        var cells = new char[config.Width, config.Height];
        for (int x = 0; x < config.Width; x++)
            for (int y = 0; y < config.Height; y++) cells[x, y] = Letter(boot, x, y);

        for (int x = 0; x < config.Width; x++)
        {
            for (int y = 0; y < config.Height; y++)
            {
                foreach (var step in new[] { Vector2Int.right, Vector2Int.up })
                {
                    from = new Vector2Int(x, y);
                    to = from + step;
                    if (to.x >= config.Width || to.y >= config.Height) continue;
                    Swap(cells, from, to);
                    bool match = HasLine(cells, from) || HasLine(cells, to);
                    Swap(cells, from, to);
                    if (match) return true;
                }
            }
        }
        from = to = default;
        return false;
    }

    private static void Swap(char[,] cells, Vector2Int a, Vector2Int b) =>
        (cells[a.x, a.y], cells[b.x, b.y]) = (cells[b.x, b.y], cells[a.x, a.y]);

    private static bool HasLine(char[,] cells, Vector2Int at)
    {
        int Run(int dx, int dy)
        {
            int n = 0;
            for (int x = at.x + dx, y = at.y + dy; x >= 0 && y >= 0 && x < cells.GetLength(0) && y < cells.GetLength(1)
                 && cells[x, y] == cells[at.x, at.y]; x += dx, y += dy) n++;
            return n;
        }
        return Run(1, 0) + Run(-1, 0) >= 2 || Run(0, 1) + Run(0, -1) >= 2;
    }

}
