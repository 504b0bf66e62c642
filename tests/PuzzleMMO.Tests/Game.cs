using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state (Host, singletons, the in-process server).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test's game: its own save folder, the boot scene built as the example builds it, and frames
/// run until the game has logged in and loaded. Dispose resets the engine and deletes the folder.
/// </summary>
public sealed class Game : IDisposable
{
    public string Folder { get; }
    public BootScene Scene { get; private set; }
    public Boot Boot => Scene.Boot;
    public GameStore Store => Scene.GameStore;

    private Game(string folder)
    {
        Folder = folder;
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
    }

    /// <summary>A fresh folder and a start; scene runs once the boot scene is built, before its first frame
    /// (to place an old save, or add to the scene what a test needs: a pooled prefab, say).</summary>
    public static Game Start(Action<Game> scene = null) =>
        new Game(Path.Combine(Path.GetTempPath(), "puzzlemmo-test-" + Guid.NewGuid().ToString("N"))).Restart(scene);

    /// <summary>Drops every object and boots again on the same folder, as the next start does.</summary>
    public Game Restart(Action<Game> scene = null)
    {
        Host.Reset();
        battle = null;
        Actions.Clear();
        Dispatcher.ActionEvent.RemoveListener(Record);
        Dispatcher.ActionEvent.AddListener(Record);
        UnityEngine.Random.InitState(7);
        Scene = BootScene.Build();
        scene?.Invoke(this);
        Assert.True(Host.RunUntil(() => Boot.App.IsLoaded.Value, 300), "the game did not log in and load");
        return this;
    }

    /// <summary>Runs frames until the condition holds; fails the test if it never does.</summary>
    public void Until(Func<bool> condition, string what, int frames = 600) =>
        Assert.True(Host.RunUntil(condition, frames), what);

    /// <summary>
    /// A scene object beyond the example's (a screen, a button), built as Unity loads one: inactive, fields set,
    /// then active. A [SerializeField] left unset gets what its prefab holds: a child object, that component of its
    /// own object, a child with that component (filled the same way), the shared event named after the field
    /// (gameEventBoardAllowMove: BoardAllowMove; onCancel: OnCancel), the boot scene's one asset of its type, or
    /// else one shared asset of its type (a popup set, say).
    /// </summary>
    public T Build<T>(params object[] fields) where T : Component
    {
        var component = Inactive<T>(fields);
        component.gameObject.SetActive(true);
        return component;
    }

    /// <summary>As Build, left inactive (a screen that its event shows).</summary>
    public T Inactive<T>(params object[] fields) where T : Component
    {
        var gameObject = new GameObject(typeof(T).Name);
        gameObject.SetActive(false);
        return Fill(gameObject.AddComponent<T>().With(fields), 0);
    }

    /// <summary>A prefab with that component (filled as Build fills), stocked in the pool; call it before the first frame.</summary>
    public T Prefab<T>(params object[] fields) where T : Component
    {
        var prefab = Fill(Scene.Prefab(typeof(T).Name).AddComponent<T>().With(fields), 0);
        Singleton<PoolManager>.Instance.PoolableObjects.Add(new PoolItem { prefab = prefab.gameObject, poolCount = 4 });
        return prefab;
    }

    /// <summary>A child of the parent with that component, filled as Build fills.</summary>
    public T Child<T>(Component parent, params object[] fields) where T : Component
    {
        var child = new GameObject(typeof(T).Name);
        child.transform.SetParent(parent.transform, false);
        return Fill(child.AddComponent<T>().With(fields), 0);
    }

    private T Fill<T>(T component, int depth) where T : Component
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
        {
            foreach (var field in type.GetFields(flags).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
            {
                if (field.GetValue(component) is UnityEngine.Object set && set != null) continue;
                var child = new Lazy<GameObject>(() =>
                {
                    var made = new GameObject(field.Name);
                    made.transform.SetParent(component.transform, false);
                    return made;
                });
                var kind = field.FieldType;
                var assets = Assets().Where(kind.IsInstanceOfType).Distinct().ToList();
                object value =
                    kind == typeof(GameObject) ? child.Value :
                    kind == typeof(Transform) || kind == typeof(RectTransform) ? child.Value.AddComponent<RectTransform>() :
                    kind == typeof(UnityEngine.UI.Graphic) ? child.Value.AddComponent<UnityEngine.UI.Image>() :
                    typeof(Component).IsAssignableFrom(kind) && component.gameObject.GetComponent(kind) is Component sibling ? sibling :
                    typeof(Component).IsAssignableFrom(kind) && !kind.IsAbstract && depth < 2 ? Fill(child.Value.AddComponent(kind), depth + 1) :
                    !typeof(ScriptableObject).IsAssignableFrom(kind) ? null :
                    kind.Name.StartsWith("GameEvent") ? Shared(kind, EventName(field.Name)) :
                    assets.Count == 1 ? assets[0] :
                    assets.Count == 0 && !kind.IsAbstract ? Shared(kind, kind.Name) : null;
                if (value != null) field.SetValue(component, value);
            }
        }
        return component;
    }

    private static string EventName(string field)
    {
        var name = field.StartsWith("gameEvent") && field.Length > 9 ? field.Substring(9) : field;
        return char.ToUpperInvariant(name[0]) + name.Substring(1);
    }

    /// <summary>The scene's one asset of that type and name (an event, a runtime set), made on first use.</summary>
    private object Shared(Type kind, string name) =>
        typeof(BootScene).GetMethod(nameof(BootScene.Event)).MakeGenericMethod(kind).Invoke(Scene, new object[] { name });

    /// <summary>The boot scene's assets: the example's, the systems Boot holds, and the collections they hold.</summary>
    private IEnumerable<ScriptableObject> Assets()
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        var top = typeof(BootScene).GetProperties().Select(p => p.GetValue(Scene)).OfType<ScriptableObject>()
            .Concat(typeof(Boot).GetFields(flags).Select(f => f.GetValue(Boot)).OfType<ScriptableObject>()).ToList();
        return top.Concat(top.SelectMany(a => a.GetType().GetFields(flags).Select(f => f.GetValue(a)).OfType<ScriptableObject>()));
    }

    private BattleScene battle;

    /// <summary>The battle scene, built on first use.</summary>
    public BattleScene Battle => battle ??= BattleScene.Build(Scene);

    /// <summary>Starts a battle (the wolf by default) as the example does; waits for the board to take input.</summary>
    public BattleScene StartBattle(params PlayerObject[] enemies)
    {
        Battle.Start(enemies.Length > 0 ? enemies : new[] { Scene.Wolf });
        Idle("the board never took input");
        return Battle;
    }

    /// <summary>Wins a battle as a player does: a matching drag against a wolf left with 1 health.</summary>
    public void WinBattle()
    {
        Fields.Set(Scene.Wolf.Health, "baseValue", 1);
        StartBattle();
        var (from, to) = HintedSwap();
        Battle.Drag(from, to);
        Await<BlockEndGame>("the battle did not end");
    }

    /// <summary>How many of the item the player holds, as the inventory shows it.</summary>
    public int Held(ItemScriptableObject item) => Scene.ItemCollection.FindItem(item.ItemId)?.ItemQty.Value ?? 0;

    public IGemSimulation Gem(Vector2Int cell) => Store.gemSimulationState[cell.x, cell.y];

    /// <summary>Runs frames until the board takes input and the visuals have played out.</summary>
    public void Idle(string what = "the board did not come back to idle") => Until(() => Battle.IsIdle, what, 1200);

    /// <summary>Every action dispatched since the last start, oldest first.</summary>
    public List<IAction> Actions { get; } = new List<IAction>();

    private void Record(Type type, IAction action) => Actions.Add(action);

    /// <summary>Runs frames until an action of that type has been dispatched, and returns the last one.</summary>
    public T Await<T>(string what, int frames = 600) where T : class, IAction
    {
        Until(() => Actions.OfType<T>().Any(), what, frames);
        return Actions.OfType<T>().Last();
    }

    /// <summary>The swap that the board last hinted: the two cells of a swap that matches.</summary>
    public (Vector2Int, Vector2Int) HintedSwap()
    {
        var hint = Await<GemActionHint>("the board gave no hint");
        var gems = Store.gemSimulationState.GemSimulations;
        return (gems[hint.HintId1].Position, gems[hint.HintId2].Position);
    }

    public void Dispose()
    {
        Dispatcher.ActionEvent.RemoveListener(Record);
        Host.Reset();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
