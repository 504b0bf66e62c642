using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// What the rules tests share: a board laid out cell by cell through the game's own GemActionCreate,
/// and a few readings of the game's state.
/// </summary>
public static class Rules
{
    /// <summary>Gem letters: red, green, blue, yellow, as BootScene.Gems holds them.</summary>
    public const string Letters = "RGBY";

    /// <summary>
    /// Even columns hold only red and blue and odd ones only green and yellow, so no line or square
    /// forms however the columns drop. Green at (6,2) leaves one move: (6,2) with (7,2).
    /// </summary>
    public static readonly string[] Base =
    {
        "RGBYRGBY",
        "BYRGBYRG",
        "RGBYRGBY",
        "BYRGBYRG",
        "RGBYRGGY",
        "BYRGBYRG",
        "RGBYRGBY",
    };

    /// <summary>The base with its rows replaced, keyed by y ("0=RRBYRGBY").</summary>
    public static string[] With(params string[] rows)
    {
        var layout = (string[])Base.Clone();
        foreach (var row in rows) layout[6 - (row[0] - '0')] = row.Substring(2);
        return layout;
    }

    /// <summary>Reds at (0,0) and (1,0); the red at (2,1) swapped down beside them makes a row of three.</summary>
    public static readonly string[] RedRow = With("0=RRBYRGBY");

    public static void SwapInRedRow(this Game game) =>
        game.Store.board.Swap(new Vector2Int(2, 0), new Vector2Int(2, 1));

    /// <summary>Lays the seven visible rows (top row first); the hidden rows above follow the base pattern.</summary>
    public static void Lay(this Game game, string[] rowsTopFirst)
    {
        var config = game.Store.BoardConfig;
        for (int y = 0; y < config.TotalHeight; y++)
        {
            for (int x = 0; x < config.Width; x++)
            {
                var letter = y < config.Height ? rowsTopFirst[config.Height - 1 - y][x] : Letters[(x + 2 * y) % 4];
                Dispatcher.Dispatch(game.Store.gemSimulationState, new GemActionCreate
                {
                    Id = Guid.NewGuid().ToString(),
                    GemScript = game.Scene.Gems[Letters.IndexOf(letter)].Guid,
                    Level = 1,
                    Position = new Vector2Int(x, y)
                });
            }
        }
    }

    /// <summary>The id of the gem in every cell, hidden rows included.</summary>
    public static Dictionary<Vector2Int, string> Ids(this Game game)
    {
        var ids = new Dictionary<Vector2Int, string>();
        var config = game.Store.BoardConfig;
        for (int y = 0; y < config.TotalHeight; y++)
            for (int x = 0; x < config.Width; x++)
                ids[new Vector2Int(x, y)] = game.Store.gemSimulationState[x, y]?.Id;
        return ids;
    }

    public static Vector2Int Cell(string xy) => new Vector2Int(xy[0] - '0', xy[2] - '0');

    public static IEnumerable<Vector2Int> Cells(string list) =>
        list.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Cell);

    public static int Mana(this Game game, ManaScriptableObject mana) => game.Store.GetManaSimulation(mana).Mana;

    /// <summary>The server's quantity of an item (0 when the inventory has no entry).</summary>
    public static int Qty(this Game game, ItemScriptableObject item) =>
        game.Boot.Database.ItemInventory.Inventory.FirstOrDefault(entry => entry.ItemId == item.ItemId)?.Qty ?? 0;

    public static T Field<T>(object owner, string name) => (T)Fields.Get(owner, name);

    public static ProgressionValueFloat Float(float value) =>
        Fields.New<ProgressionValueFloat>("baseValue", value, "increasePerLevel", 0f);

    /// <summary>The actions of that type dispatched since the given count of the game's actions.</summary>
    public static List<T> Since<T>(this Game game, int count) => game.Actions.Skip(count).OfType<T>().ToList();
}
