using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The world as Unity loads it. Build it after the boot scene and before the first frame: the pool
/// stocks the world's prefabs then, and GameStateManager loads the saved zone as soon as the game has
/// loaded. It holds the prefabs (a character for the player, the enemies and the pets with its taming
/// effect, a chest, a herb, the chest and teleport icons, a reward tile), the world's screens (tap to
/// move, engaging enemies and wild pets, chest and teleport icons, the chest's rewards, collecting)
/// joined to the events as the scene's persistent calls join them (Wire), and each zone's scene (ground,
/// spawn points, herb area, a teleporter), built when GameStateManager loads the zone and destroyed when
/// it unloads it. Meadow holds the wolves' den and the herbs; Forest a teleporter back.
/// </summary>
public sealed class WorldScene
{
    /// <summary>The ground's layer: WorldUI's ray cast for a move hits only it; taps pick objects on the Default layer.</summary>
    public const int GroundLayer = 8;

    private readonly BootScene boot;
    private readonly Dictionary<string, GameObject> zones = new Dictionary<string, GameObject>();

    public WorldUI WorldUI { get; private set; }
    public WorldPlayerMovement Movement { get; private set; }
    public SpawnContextManager SpawnContext { get; private set; }
    public CrewContextManager CrewContext { get; private set; }
    public TeleportIconManager TeleportIcons { get; private set; }
    public ChestIconManager ChestIcons { get; private set; }
    public ChestRewardUI ChestReward { get; private set; }
    public Button ClaimButton { get; private set; }

    /// <summary>The spawn point of the zone shown (the wolves' den in Meadow, none in Forest).</summary>
    public SpawnPoint SpawnPoint => Object.FindObjectOfType<SpawnPoint>();
    public CharacterVisual PlayerCharacter => boot.GameStore.characters.Get(GameData.Instance.GamePlayerId);
    public string Zone => Singleton<GameStateManager>.Instance.CurrentZone;

    /// <summary>The herbs spawned in the zone shown.</summary>
    public SpawnedCollectibles Collectibles => (SpawnedCollectibles)Fields.Get(Singleton<CollectibleSpawnManager>.Instance, "spawnedCollectibles");

    /// <summary>In the world with the player's character spawned.</summary>
    public bool IsInWorld => Singleton<GameStateManager>.Instance.IsInWorld && PlayerCharacter != null;

    private WorldScene(BootScene boot)
    {
        this.boot = boot;
    }

    public static WorldScene Build(BootScene boot)
    {
        var scene = new WorldScene(boot);
        scene.BuildPrefabs();
        scene.BuildObjects();
        scene.Wire();
        SceneManager.sceneLoaded += (zone, mode) => scene.BuildZone(zone.name);
        SceneManager.sceneUnloaded += zone =>
        {
            Object.DestroyImmediate(scene.zones[zone.name]);
            scene.zones.Remove(zone.name);
        };
        return scene;
    }

    /// <summary>A tap where the world's camera sees that point: WorldUI moves there, or taps what stands there.</summary>
    public void Tap(Vector3 worldPosition) => Host.Tap(boot.WorldCamera.WorldToScreenPoint(worldPosition));

    private T E<T>(string name) where T : ScriptableObject => boot.Event<T>(name);

    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component => gameObject.AddComponent<T>().With(fields);

    private static GameObject Child(GameObject parent, string name, float x = 0f, float z = 0f)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = new Vector3(x, 0f, z);
        return child;
    }

    private GameObject Prefab(string name)
    {
        var prefab = boot.Prefab(name);
        Singleton<PoolManager>.Instance.PoolableObjects.Add(new PoolItem { prefab = prefab, poolCount = 4 });
        return prefab;
    }

    private readonly ErrorMessage noKey = new ErrorMessage("error.no-key", "error.no-key.body");
    private readonly ErrorMessage guarded = new ErrorMessage("error.guarded", "error.guarded.body");
    private ChestCollection Chests => boot.SaveSystem.ChestCollection;

    /// <summary>The prefabs, and the assets' links to them (the players' character, the chest, the herb's spawn).</summary>
    private void BuildPrefabs()
    {
        var characters = boot.GameStore.characters;
        var character = Prefab("Character");
        var visual = character.AddComponent<CharacterVisual>();
        character.AddComponent<NavMeshAgent>();
        character.AddComponent<SpawnTrigger>();
        Add<CharacterVisualController>(character, "characters", characters, "characterVisual", visual);
        var body = character.AddComponent<BoxCollider>();
        body.center = Vector3.up;
        body.size = new Vector3(1f, 2f, 1f);
        visual.With("characters", characters, "gameEventCharacterSpawned", E<GameEventString>("CharacterSpawned"),
            "gameEventCharacterDespawned", E<GameEventString>("CharacterDespawned"), "gameEventCharacterTapped", E<GameEventString>("CharacterTapped"),
            "gameEventBattleCharacterTapped", E<GameEventString>("BattleCharacterTapped"), "gameEventUIShowPetSelection", E<GameEventMana>("UIShowPetSelection"),
            "gameEventBattleEnded", E<GameEvent>("BattleEnded"), "gameEventReturnToWorld", E<GameEvent>("ReturnToWorld"),
            "gameEventCharacterEnrageCountdown", E<GameEventInt>("CharacterEnrageCountdown"), "characterRoot", character.transform,
            "characterDirector", Add<CharacterDirector>(character, "director", character.AddComponent<PlayableDirector>()),
            "characterAnimationDictionary", boot.Asset<CharacterAnimationDictionary>("CharacterAnimations"));
        foreach (var player in new[] { boot.Hero, boot.Wolf, boot.Sprout }) Fields.Set(player, "characterPrefab", character);
        var tameFx = Prefab("TameFx");
        Add<TameVisualFx>(tameFx, "netStruggleFx", new ParticleSystem[0], "netBrokenFx", new ParticleSystem[0],
            "feedDirector", tameFx.AddComponent<PlayableDirector>(), "emoji", Child(tameFx, "Emoji").transform,
            "chanceText", tameFx.AddComponent<TextMeshPro>(), "PetEmotionSprites", new Dictionary<TameVisualFx.PetEmotion, Sprite>());
        Add<CaptureVisual>(Child(character, "Capture"), "tameVfxPrefab", tameFx.transform);

        var chest = Prefab("Chest");
        chest.AddComponent<BoxCollider>();
        Add<ChestSpawn>(chest, "chestCollection", Chests, "itemCollection", boot.ItemCollection, "gameEventTappedChest", E<GameEventChest>("TappedChest"),
            "gameEventInsufficientItem", E<GameEventInsufficientItem>("InsufficientItem"),
            "gameEventPurchasedInsufficientItem", E<GameEvent>("PurchasedInsufficientItem"), "insufficientErrorMessage", noKey,
            "fromItem", boot.GemCurrency, "toItem", boot.Key,
            "topMeshRenderer", Child(chest, "Top").AddComponent<MeshRenderer>(), "bottomMeshRenderer", Child(chest, "Bottom").AddComponent<MeshRenderer>());
        Fields.Set(Chests, "chestPrefab", chest.transform);

        var herb = Prefab("HerbSpawn");
        herb.AddComponent<BoxCollider>();
        Add<CollectibleSpawn>(herb, "spawnedCollectibles", Collectibles, "gameEventTappedCollectible", E<GameEventCollectible>("TappedCollectible"));
        Fields.Set(boot.Herb.GetComponent<CollectibleDataComponent>(), "collectibleSpawnPrefab", herb);
        Fields.Set(Singleton<CollectibleSpawnManager>.Instance, "zoneLookupTable", new CollectibleZoneLookupTable { ["Meadow"] = 1 });
        Prefab("move_to");
    }

    /// <summary>The world's screens: created inactive, fields set, then activated.</summary>
    private void BuildObjects()
    {
        var characters = boot.GameStore.characters;
        var errors = E<GameEventErrorMessage>("ErrorMessage");
        WorldUI = BootScene.SceneObject<WorldUI>("WorldUI", "characters", characters, "moveTarget", new GameObject("MoveTarget"),
            "gameEventMovePlayerToPosition", E<GameEventVector3>("MovePlayerToPosition"), "mask", (LayerMask)(1 << GroundLayer));
        Movement = BootScene.SceneObject<WorldPlayerMovement>("WorldPlayerMovement", "characters", characters,
            "gameEventPlayerMovementCancelled", E<GameEvent>("PlayerMovementCancelled"),
            "gameEventPlayerMovementComplete", E<GameEvent>("PlayerMovementComplete"),
            "onCollectCollectibleCancel", E<GameEvent>("CollectCollectibleCancel"), "onCollectCollectible", E<GameEventCollectible>("CollectCollectible"),
            "onCollectChest", E<GameEventChest>("CollectChest"), "gameEventHideNameplates", E<GameEvent>("HideNameplates"),
            "gameEventPlayerMovementState", E<GameEventVector3>("PlayerMovementState"), "gameEventBattleStarted", E<GameEventInt>("BattleStart"),
            "gameEventGameStarted", E<GameEvent>("GameStarted"), "itemCollection", boot.ItemCollection, "gameEventErrorMessage", errors);
        SpawnContext = BootScene.SceneObject<SpawnContextManager>("SpawnContextManager", "characters", characters,
            "gameEventMovePlayerToAttackCharacter", E<GameEventString>("MovePlayerToAttackCharacter"), "gameEventErrorMessage", errors);
        CrewContext = BootScene.SceneObject<CrewContextManager>("CrewContextManager", "characters", characters, "petCollection", boot.PetCollection,
            "gameEventMovePlayerToCapturePet", E<GameEventString>("MovePlayerToCapturePet"), "gameEventErrorMessage", errors);

        var teleportIcon = Prefab("TeleportIcon");
        TeleportIcons = BootScene.SceneObject<TeleportIconManager>("TeleportIcons", "gameEventChangeZone", E<GameEventString>("ChangeZone"),
            "zoneIconPrefab", Add<TeleportIcon>(teleportIcon, "button", teleportIcon.AddComponent<Button>(), "icon", teleportIcon.AddComponent<Image>(),
                "followTransform", teleportIcon.AddComponent<FollowTransform>(), "gameEventErrorMessage", errors, "guardianNotDefeatedErrorMessage", guarded));
        var chestIcon = Prefab("ChestIcon");
        ChestIcons = BootScene.SceneObject<ChestIconManager>("ChestIcons", "chestCollection", Chests, "gameEventTappedChest", E<GameEventChest>("TappedChest"),
            "iconPrefab", Add<ChestIcon>(chestIcon, "button", chestIcon.AddComponent<Button>(), "iconImage", chestIcon.AddComponent<Image>(),
                "itemCollection", boot.ItemCollection, "gameEventInsufficientItem", E<GameEventInsufficientItem>("InsufficientItem"),
                "gameEventPurchasedInsufficientItem", E<GameEvent>("PurchasedInsufficientItem"), "gameEventErrorMessage", errors,
                "insufficientErrorMessage", noKey, "guardianNotDefeatedErrorMessage", guarded, "fromItem", boot.GemCurrency, "toItem", boot.Key));

        var entry = Prefab("RewardEntry");
        var screen = new GameObject("ChestRewardScreen");
        ClaimButton = Child(screen, "Claim").AddComponent<Button>();
        ClaimButton.gameObject.SetActive(false);
        ChestReward = BootScene.SceneObject<ChestRewardUI>("ChestReward", "chestCollection", Chests,
            "buildIn", Child(screen, "BuildIn").AddComponent<PlayableDirector>(), "gridRoot", Child(screen, "Grid").transform, "claimButton", ClaimButton,
            "gameEventClaimedChest", E<GameEventChest>("ClaimedChest"), "gameEventReturnToWorld", E<GameEvent>("ReturnToWorld"),
            "entryPrefab", Add<RewardEntryUI>(entry, "itemImg", entry.AddComponent<Image>(), "amount", entry.AddComponent<TextMeshProUGUI>(),
                "director", entry.AddComponent<PlayableDirector>(), "rectTransformRegistry", boot.Asset<RectTransformRegistry>("WorldRectTransformRegistry")));
        BootScene.SceneObject<CollectCollectible>("CollectCollectible", "spawnedCollectibles", Collectibles, "itemCollection", boot.ItemCollection,
            "gameEventTappedCollectible", E<GameEventCollectible>("CollectCollectible"),
            "unlockableInventoryCollection", Fields.Get(Fields.Get(boot.SaveSystem, "notificationCollection"), "inventoryUnlockables"));
    }

    /// <summary>
    /// The events that the world's objects answer, as the scenes' persistent calls join them: a spawned
    /// player gets the world camera and the movement; a tap moves, or engages a tapped enemy (the walk
    /// there starts the battle); the battle's start and end move the spawn points; a tapped chest or herb
    /// is walked to, then opened or collected; the teleporters' icons follow the teleporters.
    /// </summary>
    private void Wire()
    {
        var spawnManager = Singleton<SpawnManager>.Instance;
        E<GameEvent>("PlayerSpawned").Event.AddListener(() =>
        {
            Movement.VerifyPlayerSpawnPosition();
            Singleton<CameraManager>.Instance.OnWorldCamera();
        });
        E<GameEventVector3>("MovePlayerToPosition").Event.AddListener(Movement.MovePlayerToPosition);
        E<GameEventString>("CharacterTapped").Event.AddListener(SpawnContext.EngageCharacter);
        E<GameEventString>("CharacterTapped").Event.AddListener(CrewContext.EngageCharacter);
        E<GameEventString>("MovePlayerToCapturePet").Event.AddListener(Movement.MovePlayerToCapture);
        E<GameEventString>("MovePlayerToAttackCharacter").Event.AddListener(Movement.MovePlayerToAttack);
        E<GameEventInt>("BattleStart").Event.AddListener(spawnManager.OnBattleStart);
        E<GameEvent>("RespawnAfterVictory").Event.AddListener(spawnManager.RespawnAfterVictory);
        E<GameEvent>("ReturnToWorld").Event.AddListener(spawnManager.OnReturnToWorld);
        E<GameEventChest>("TappedChest").Event.AddListener(Movement.MovePlayerToCollect);
        E<GameEventChest>("CollectChest").Event.AddListener(ChestReward.Initialize);
        E<GameEventCollectible>("TappedCollectible").Event.AddListener(Movement.MovePlayerToCollect);
        E<GameEventGameObject>("TeleporterIconSpawn").Event.AddListener(TeleportIcons.OnSpawnTeleporterIcon);
        E<GameEventGameObject>("TeleporterIconDespawn").Event.AddListener(TeleportIcons.OnDespawnTeleporterIcon);
        E<GameEvent>("EnableTeleporter").Event.AddListener(TeleportIcons.EnableTeleporter);
        E<GameEvent>("DisableTeleporter").Event.AddListener(TeleportIcons.DisableTeleporter);
        ClaimButton.onClick.AddListener(ChestReward.OnClick);
    }

    /// <summary>A zone's scene: the ground, the spawns (tagged for SpawnManager), the herb areas (tagged for CollectibleSpawnManager), a teleporter.</summary>
    private void BuildZone(string name)
    {
        var zone = zones[name] = new GameObject(name);
        zone.SetActive(false);
        var ground = Child(zone, "Ground");
        ground.layer = GroundLayer;
        ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        ground.transform.localPosition = Vector3.down * 0.5f;
        var spawns = Child(zone, "Spawns");
        spawns.tag = "SpawnManager";
        Child(spawns, "PlayerStart", 0f, -10f).AddComponent<SpawnPointPlayer>();
        var areas = Child(zone, "Collectibles");
        areas.tag = "CollectibleManager";
        if (name == "Meadow")
        {
            var den = Child(spawns, "WolfDen", 0f, 5f);
            Add<GuidComponent>(den, "serializedGuid", "5b0e3c52-6a3f-4c1e-9f8a-0d2c6e7a9b14");
            Add<SpawnPoint>(den, "spawner", boot.WolfDen, "characterTransformParent", den.transform, "allowRoam", false,
                "spawnPositionData", Add<SpawnPositionData>(den, "spawnPosition1", Child(den, "Spawn", 0f, 1f).transform,
                    "heroBattlePosition", Child(den, "HeroBattle", -2f, -2f).transform, "enemyBattlePosition", Child(den, "EnemyBattle", 2f, -2f).transform),
                "gameEventShowBattleConfirm", E<GameEvent>("ShowBattleConfirm"), "gameEventShowSpawnBanner", E<GameEventSpawnPoint>("ShowSpawnBanner"),
                "gameEventHideSpawnBanner", E<GameEventSpawnPoint>("HideSpawnBanner"), "gameEventEnableTeleporter", E<GameEvent>("EnableTeleporter"),
                "gameEventDisableTeleporter", E<GameEvent>("DisableTeleporter"));
            Add<CollectibleSpawnArea>(Child(areas, "HerbArea", -6f, -4f), "spawnedCollectibles", Collectibles, "spawnGroup", boot.Meadows, "radius", 1f);
        }
        Add<Teleporter>(Child(zone, "Teleporter", 6f, -12f), "gameEventReturnToWorld", E<GameEvent>("ReturnToWorld"),
            "nextZone", Fields.New<SceneReference>("scenePath", "Assets/Scenes/" + (name == "Meadow" ? "Forest" : "Meadow") + ".unity"),
            "gameEventBattleStart", E<GameEventInt>("BattleStart"), "gameEventTeleporterIconSpawn", E<GameEventGameObject>("TeleporterIconSpawn"),
            "gameEventTeleporterIconDespawn", E<GameEventGameObject>("TeleporterIconDespawn"));
        zone.SetActive(true);
    }
}
