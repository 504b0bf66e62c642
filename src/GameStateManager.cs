using System;
using System.Collections;
using System.IO;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Knows where the player is: the scene shown, the world zone loaded, the kind of battle fought,
/// and whether the game has finished loading. It loads the saved zone once the game has loaded and
/// every zone a teleporter asks for.
/// </summary>
public class GameStateManager : Singleton<GameStateManager>
{
    public enum eScene
    {
        Undefined,
        World,
        Battle,
        UI,
        Character,
        Pet_Battle,
        Pet_Capture,
        Pet_Management
    }

    [NotNull] [SerializeField] private PlayerDatabase playerDatabase;
    [NotNull] [SerializeField] private GameEventInt gameEventBattleStart;
    [NotNull] [SerializeField] private GameEvent gameEventReturnToWorld;
    [NotNull] [SerializeField] private GameEventString gameEventChangeZone;

    private readonly Subject<eScene> onSceneChanged = new Subject<eScene>();
    private readonly Subject<Unit> onWorldLoaded = new Subject<Unit>();
    private readonly CompositeDisposable subscriptions = new CompositeDisposable();

    public bool IsReady { get; private set; }
    public eScene CurrentScene { get; private set; } = eScene.Undefined;
    public string CurrentZone { get; private set; } = string.Empty;
    public BattleType Battle { get; private set; } = BattleType.Puzzle;
    public bool IsInWorld => CurrentScene == eScene.World;

    /// <summary>
    /// Raised with the new scene on every change, never with the current one on subscribing.
    /// </summary>
    public IObservable<eScene> OnSceneChanged => onSceneChanged;

    /// <summary>
    /// Raised each time a zone has been loaded and the player is in it.
    /// </summary>
    public IObservable<Unit> OnWorldLoaded => onWorldLoaded;

    private void OnEnable()
    {
        subscriptions.Clear();
        gameEventBattleStart.Event.AsObservable().Subscribe(OnBattleStart).AddTo(subscriptions);
        gameEventReturnToWorld.Event.AsObservable().Subscribe(_ => ChangeWorldState()).AddTo(subscriptions);
        // Teleporters name the zone by its scene path.
        gameEventChangeZone.Event.AsObservable()
            .Subscribe(scenePath => StartCoroutine(LoadZone(Path.GetFileNameWithoutExtension(scenePath))))
            .AddTo(subscriptions);
    }

    private void OnDisable()
    {
        subscriptions.Clear();
    }

    private void Start()
    {
        Boot.Instance.App.IsLoaded
            .First(isLoaded => isLoaded)
            .Subscribe(_ =>
            {
                IsReady = true;
                StartCoroutine(LoadZone(playerDatabase.CurrentZone));
            })
            .AddTo(this);
    }

    public void ChangeUIState()
    {
        ChangeScene(eScene.UI);
    }

    public void ChangeWorldState()
    {
        ChangeScene(eScene.World);
    }

    private void OnBattleStart(int battleType)
    {
        Battle = (BattleType)battleType;
        ChangeScene(eScene.Battle);
    }

    private void ChangeScene(eScene scene)
    {
        if (CurrentScene == scene)
        {
            return;
        }

        CurrentScene = scene;
        onSceneChanged.OnNext(scene);
    }

    /// <summary>
    /// Clears the zone the player leaves (saving its spawns and collectibles), swaps the zone
    /// scenes, then spawns the new zone's characters and collectibles and returns to the world (its
    /// listeners bring back the zone's saved chests and its teleporters' icons).
    /// </summary>
    private IEnumerator LoadZone(string zoneName)
    {
        if (!string.IsNullOrEmpty(CurrentZone))
        {
            Singleton<SpawnManager>.Instance.DespawnCharacters(CurrentZone).Subscribe();
            Singleton<CollectibleSpawnManager>.Instance.UnloadCollectibles().Subscribe();
            yield return SceneManager.UnloadSceneAsync(CurrentZone);
        }

        yield return SceneManager.LoadSceneAsync(zoneName, LoadSceneMode.Additive);

        CurrentZone = zoneName;
        Singleton<SpawnManager>.Instance.LoadSpawnData(zoneName).Subscribe();
        Singleton<CollectibleSpawnManager>.Instance.LoadCollectibles(zoneName).Subscribe();

        gameEventReturnToWorld.Raise();
        onWorldLoaded.OnNext(Unit.Default);
    }
}
