using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;

/// <summary>
/// The battle scene as Unity loads it: the board events, the board (Board, BoardControl, BoardVisual and
/// its layers), the VisualController that plays the board back, one Player per player slot, the battle
/// UI's narrative panels and results screen, and the scene's persistent calls (Wire).
/// </summary>
public sealed class BattleScene
{
    private readonly BootScene boot;

    public Camera Camera { get; private set; }
    public Board Board { get; private set; }
    public BoardControl BoardControl { get; private set; }
    public BoardVisual BoardVisual { get; private set; }
    public VisualController VisualController { get; private set; }
    public BattleResultsUI Results { get; private set; }

    private BattleScene(BootScene boot)
    {
        this.boot = boot;
    }

    public static BattleScene Build(BootScene boot)
    {
        var scene = new BattleScene(boot);
        scene.BuildObjects();
        scene.Wire();
        return scene;
    }

    private static GameObject Child(Transform parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    private void BuildObjects()
    {
        Camera = boot.BattleCamera;
        BootScene.SceneObject<BoardEvents>("BoardEvents");
        var board = new GameObject("Board");
        board.SetActive(false);
        var layers = new Transform[5];
        for (int i = 0; i < layers.Length; i++) layers[i] = Child(board.transform, i < 4 ? "Layer" + i : "LayerBlock").transform;
        BoardVisual = board.AddComponent<BoardVisual>().With(
            "boardBackground", Child(board.transform, "Background").AddComponent<SpriteRenderer>(),
            "boardBackgroundOverlay", Child(board.transform, "BackgroundOverlay").AddComponent<SpriteRenderer>(),
            "layer0", layers[0], "layer1", layers[1], "layer2", layers[2], "layer3", layers[3], "layerBlock", layers[4],
            "spriteMask", Child(board.transform, "Mask").AddComponent<SpriteMask>(),
            "dimPlayerDirector", Child(board.transform, "Dim").AddComponent<PlayableDirector>(),
            "unDimPlayerDirector", Child(board.transform, "UnDim").AddComponent<PlayableDirector>(),
            "boardCastDirector", Child(board.transform, "Cast").AddComponent<PlayableDirector>(),
            "boardBuildOutDirector", Child(board.transform, "BuildOut").AddComponent<PlayableDirector>(),
            "ftueCollection", boot.GameStore.FtueCollection,
            "gameEventBoardShowPointer", boot.Event<GameEventListVector3>("BoardShowPointer"),
            "gameEventBoardHidePointer", boot.Event<GameEvent>("BoardHidePointer"),
            "enrageBackground", Child(board.transform, "Enrage"));
        Board = board.AddComponent<Board>().With("combineConfig", boot.CombineConfig,
            "gemSelected", boot.Boot.TargetingSystem.GemSelectedEvent, "player", boot.Player,
            "onBattleWonAchievement", boot.WinBattle, "ftueCollection", boot.GameStore.FtueCollection);
        BoardControl = board.AddComponent<BoardControl>().With("board", Board, "boardCollider", board.AddComponent<BoxCollider>(),
            "boardVisual", BoardVisual, "itemCollection", boot.ItemCollection,
            "gameEventShowTooltip", boot.Event<GameEventString>("ShowTooltip"), "gameEventHideTooltip", boot.Event<GameEvent>("HideTooltip"));
        board.SetActive(true);

        VisualController = BootScene.SceneObject<VisualController>("VisualController", "boardVisual", BoardVisual,
            "playerVisual", boot.Asset<PlayerVisual>("PlayerVisual"), "enemyVisual", boot.Asset<PlayerVisual>("EnemyVisual"),
            "pet1Visual", boot.Asset<PlayerVisual>("Pet1Visual"), "pet2Visual", boot.Asset<PlayerVisual>("Pet2Visual"),
            "pet3Visual", boot.Asset<PlayerVisual>("Pet3Visual"),
            "gameEventBoardDim", boot.Event<GameEvent>("BoardDim"), "gameEventBoardUndim", boot.Event<GameEvent>("BoardUndim"),
            "gameEventGameEnded", boot.Event<GameEventBool>("GameEnded"), "gameEventBoardDismiss", boot.Event<GameEvent>("BoardDismiss"),
            "rectTransformRegistry", boot.Asset<RectTransformRegistry>("RectTransformRegistry"));

        foreach (var player in new[] { boot.Player, boot.Enemy, boot.Pet1, boot.Pet2, boot.Pet3 })
        {
            BootScene.SceneObject<Player>(player.name, "playerReference", player);
        }

        var ui = new GameObject("BattleCanvas");
        BootScene.SceneObject<FtueNarrativeManager>("FtueNarrativeManager",
            "hintPanel", Inactive(ui.transform, "HintPanel"), "narrativePanel", Inactive(ui.transform, "NarrativePanel"));
        Results = BootScene.SceneObject<BattleResultsUI>("BattleResults",
            "popup", Inactive(ui.transform, "ResultsPopup").AddComponent<UIPopup>().With("popupSet", boot.Asset<UIPopupSet>("BattlePopups")),
            "victoryDirector", Child(ui.transform, "Victory").AddComponent<PlayableDirector>(),
            "defeatDirector", Child(ui.transform, "Defeat").AddComponent<PlayableDirector>(),
            "gameEventReturnToWorld", boot.Event<GameEvent>("ReturnToWorld"),
            "gameEventRespawnAfterVictory", boot.Event<GameEvent>("RespawnAfterVictory"));
    }

    private static GameObject Inactive(Transform parent, string name)
    {
        var child = Child(parent, name);
        child.SetActive(false);
        return child;
    }

    /// <summary>
    /// The events that the battle scene's objects answer, as its persistent calls join them: the
    /// battle start moves the camera and starts the board; the game's end shows the results.
    /// </summary>
    private void Wire()
    {
        boot.Event<GameEventInt>("BattleStart").Event.AddListener(_ =>
        {
            Singleton<CameraManager>.Instance.OnBattleCamera();
            boot.GameStore.Initialize();
        });
        boot.Event<GameEventBool>("GameEnded").Event.AddListener(isWin =>
        {
            if (isWin) Results.ShowVictory();
            else Results.ShowDefeat();
        });
    }

    /// <summary>
    /// Starts a battle against the enemies as the world does when one is engaged: the enemy wave
    /// and the board config are set, and the battle-start event changes the scene and the camera
    /// and generates the board (GameStore.Initialize).
    /// </summary>
    public void Start(params PlayerObject[] enemies)
    {
        var wave = new List<PlayerEntity>();
        foreach (var enemy in enemies) wave.Add(PlayerEntityFactory.CreatePlayerEntity(enemy, 1, true));
        boot.GameStore.SetEnemyList(wave);
        boot.GameStore.SetBoardConfig(boot.BoardConfig);
        boot.Event<GameEventInt>("BattleStart").Raise((int)BattleType.Puzzle);
    }

    /// <summary>Idle: the board takes input and the visuals have played out.</summary>
    public bool IsIdle => boot.GameStore.IsInteractable() && boot.Boot.VisualSystem.IsDone();

    /// <summary>
    /// A drag as Unity's EventSystem delivers it to the board under the pointer: pointer down on the
    /// first cell; a frame later begin drag and drag over the second; on release pointer up, the
    /// click (marked as dragging) and end drag.
    /// </summary>
    public void Drag(Vector2Int from, Vector2Int to)
    {
        var data = Pointer(from);
        Send<IPointerDownHandler>(handler => handler.OnPointerDown(data));
        Host.Frame();
        data.dragging = true;
        data.delta = ScreenPosition(to) - data.position;
        data.position = ScreenPosition(to);
        Send<IBeginDragHandler>(handler => handler.OnBeginDrag(data));
        Send<IDragHandler>(handler => handler.OnDrag(data));
        Send<IPointerUpHandler>(handler => handler.OnPointerUp(data));
        Send<IPointerClickHandler>(handler => handler.OnPointerClick(data));
        Send<IEndDragHandler>(handler => handler.OnEndDrag(data));
    }

    /// <summary>A tap on a cell: pointer down, pointer up and click.</summary>
    public void Tap(Vector2Int cell)
    {
        var data = Pointer(cell);
        Send<IPointerDownHandler>(handler => handler.OnPointerDown(data));
        Send<IPointerUpHandler>(handler => handler.OnPointerUp(data));
        Send<IPointerClickHandler>(handler => handler.OnPointerClick(data));
    }

    private PointerEventData Pointer(Vector2Int cell) => new PointerEventData(EventSystem.current)
    {
        position = ScreenPosition(cell),
        pointerCurrentRaycast = new RaycastResult { gameObject = BoardControl.gameObject }
    };

    private void Send<T>(System.Action<T> call)
    {
        foreach (var handler in BoardControl.GetComponents<T>()) call(handler);
    }

    /// <summary>Where a cell of the board is on the screen (cells are one unit, offset as BoardControl maps them).</summary>
    public Vector2 ScreenPosition(Vector2Int cell)
    {
        var local = new Vector3(cell.x + (float)System.Math.Ceiling((BoardConfig.VisualWidth - Board.Width) / 2f) + 0.5f,
            cell.y + BoardConfig.VisualHeight - Board.Height + 0.5f, 0f);
        return Camera.WorldToScreenPoint(BoardControl.transform.TransformPoint(local));
    }
}
