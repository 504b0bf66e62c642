/*
 * Builds in code the assets and scene objects that the game reads at boot, in the order Unity
 * would load them. Build opens a pending list, so every asset that BuildAssets and BuildSystems
 * create is queued rather than woken. SceneObjectFields then gathers the managers' field lists
 * while the list is still open, and LoadPending runs Awake and OnEnable on the whole queue. Only
 * after that are the Boot object (fed the systems array), the cameras and the managers created.
 * Once pending is null, every later Asset call loads at once, and Event hands out one shared asset
 * per name.
 */
using System.Collections.Generic;
using Cinemachine;
using MIVENOR.MPP.Managers;
using PuzzleMMOServer;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// The boot scene as Unity loads it: the assets (fields deserialized, then Awake and OnEnable), then
/// the scene objects (created inactive, fields set, then activated, so that Awake sees the fields).
/// </summary>
public sealed class BootScene
{
    /// <summary>Assets created while a scene is built; they are enabled together once their fields are set.</summary>
    private List<ScriptableObject> pending;
    /// <summary>
    /// Maps each event name to the asset first made for it. The first request decides the asset's
    /// type, so later calls for that name must ask for the same type or the cast in Event throws.
    /// </summary>
    private readonly Dictionary<string, ScriptableObject> events = new Dictionary<string, ScriptableObject>();

    public Boot Boot { get; private set; }
    public GameStore GameStore { get; private set; }
    public Database Database { get; private set; }
    public SaveSystem SaveSystem { get; private set; }
    public PlayerDatabase PlayerDatabase { get; private set; }
    public ItemCollection ItemCollection { get; private set; }
    public PetCollection PetCollection { get; private set; }

    /// <summary>The references a battle reads: the player, the enemy and the three pet slots.</summary>
    public PlayerReference Player { get; private set; }
    public PlayerReference Enemy { get; private set; }
    public PlayerReference Pet1 { get; private set; }
    public PlayerReference Pet2 { get; private set; }
    public PlayerReference Pet3 { get; private set; }

    /// <summary>Red, green, blue and yellow; each letter is the first of the gem's name.</summary>
    public GemScriptableObject[] Gems { get; private set; }
    public ManaScriptableObject Fire { get; private set; }
    public ManaScriptableObject Water { get; private set; }
    public BoardConfig BoardConfig { get; private set; }
    public CombineConfig CombineConfig { get; private set; }
    public PlayerObject Hero { get; private set; }
    public PlayerObject Wolf { get; private set; }
    public PlayerObject Sprout { get; private set; }
    public AbilityScriptableObject Guard { get; private set; }
    public AbilityScriptableObject Claw { get; private set; }
    public AbilityScriptableObject Bite { get; private set; }
    public TraitObject Sturdy { get; private set; }
    public ItemScriptableObject Xp { get; private set; }
    public ItemScriptableObject Key { get; private set; }
    public ItemScriptableObject GemCurrency { get; private set; }
    public ItemScriptableObject Essence { get; private set; }
    public ItemScriptableObject Gold { get; private set; }
    public ItemScriptableObject Herb { get; private set; }
    public ItemScriptableObject Potion { get; private set; }
    public ItemScriptableObject GoldPouch { get; private set; }
    public CraftingRecipe PotionRecipe { get; private set; }
    public AchievementScriptableObject WinBattle { get; private set; }

    /// <summary>The world's assets: the wolves' den (one weakened wolf, whose defeat opens the teleporter) and its loot, the herbs' spawn group.</summary>
    public SpawnObject WolfDen { get; private set; }
    public RewardObject WolfLoot { get; private set; }
    public SpawnGroup Meadows { get; private set; }

    /// <summary>The world's camera (the main one, looking down at the ground, +z up the screen) and the battle's (looking down +z at the board).</summary>
    public Camera WorldCamera { get; private set; }
    public Camera BattleCamera { get; private set; }

    /// <summary>The shared event asset of that name (one asset per name, as scenes share them).</summary>
    public T Event<T>(string name) where T : ScriptableObject
    {
        // On a miss the asset is made through Asset, so an event asked for during Build is queued
        // with the rest, and one asked for later loads immediately.
        if (!events.TryGetValue(name, out var asset)) events[name] = asset = Asset<T>(name);
        return (T)asset;
    }

    public static BootScene Build()
    {
        // The pending list must exist before BuildAssets. Fields assigned after an Asset call,
        // such as Sprout.abilityLoadout or GoldPouch's tags, are then already in place when Awake
        // finally runs.
        var scene = new BootScene { pending = new List<ScriptableObject>() };
        scene.BuildAssets();
        // This has to run after BuildAssets, since it reads PlayerDatabase, GameStore, SaveSystem
        // and Prefabs. It also has to run before LoadPending, so that the two collectible assets
        // it creates are queued and woken with the others.
        var objects = scene.SceneObjectFields();
        scene.LoadPending();
        // Boot comes after LoadPending, so every asset it receives has already run Awake and
        // OnEnable. Its fields are the name/value pairs that BuildSystems left in systems.
        scene.Boot = SceneObject<Boot>("Boot", scene.systems);
        scene.BuildCameras();
        // The managers are made one by one in list order, and each is activated before the next
        // one is created.
        foreach (var (type, fields) in objects) SceneObject(type, fields);
        return scene;
    }

    /// <summary>An asset as Unity's loader gives it: fields read, then Awake and OnEnable.</summary>
    public T Asset<T>(string name, params object[] fields) where T : ScriptableObject
    {
        // Passing true for nonPublic lets types whose parameterless constructor is not public
        // still be created.
        var asset = (T)System.Activator.CreateInstance(typeof(T), true);
        asset.name = name;
        asset.With(fields);
        // Between Build's start and LoadPending the asset only waits in the queue; outside that
        // window it is woken before Asset returns.
        if (pending != null) pending.Add(asset);
        else Load(asset);
        return asset;
    }

    private void LoadPending()
    {
        var assets = pending;
        // Pending is cleared before the loop. An asset created inside some Awake or OnEnable then
        // loads straight away instead of being appended to the list that ForEach is walking.
        pending = null;
        assets.ForEach(Load);
    }

    private static void Load(ScriptableObject asset)
    {
        // Awake is sent before OnEnable, which is the order Unity uses for a loaded asset.
        Fields.Send(asset, "Awake");
        Fields.Send(asset, "OnEnable");
    }

    /// <summary>
    /// Pairs a base value with a per-level increase. For example, Int(100, 10) is Hero's health and
    /// Int(5) has no increase.
    /// </summary>
    private static ProgressionValueInt Int(int baseValue, int perLevel = 0) =>
        Fields.New<ProgressionValueInt>("baseValue", baseValue, "increasePerLevel", perLevel);

    private static ProgressionValueFloat Float(float baseValue, float perLevel = 0f) =>
        Fields.New<ProgressionValueFloat>("baseValue", baseValue, "increasePerLevel", perLevel);

    /// <summary>
    /// The effect names the player that is hit, the player it comes from, and its power wrapped as
    /// a float progression with no per-level increase.
    /// </summary>
    private DamagePlayerEffect Damage(PlayerReference target, PlayerReference from, float power) =>
        Fields.New<DamagePlayerEffect>("player", target, "fromPlayer", from, "effectPower", Float(power));

    private void BuildAssets()
    {
        // The five references are made first, because the gem, ability, trait and item effects
        // below point at them.
        Player = Asset<PlayerReference>("Player");
        Enemy = Asset<PlayerReference>("Enemy");
        Pet1 = Asset<PlayerReference>("Pet1");
        Pet2 = Asset<PlayerReference>("Pet2");
        Pet3 = Asset<PlayerReference>("Pet3");

        Fire = Asset<ManaScriptableObject>("Fire", "guid", "mana.fire", "color", Color.red);
        Water = Asset<ManaScriptableObject>("Water", "guid", "mana.water", "color", Color.blue);
        // Only Red and Blue gems give mana, Red filling Fire and Blue filling Water. Green and
        // Yellow gems only deal damage.
        var manaGain = new Dictionary<string, ManaScriptableObject> { ["Red"] = Fire, ["Blue"] = Water };
        Gems = new GemScriptableObject[4];
        var names = new[] { "Red", "Green", "Blue", "Yellow" };
        // Each gem deals 2 damage from Player to Enemy. Its match priority is its index, so Red
        // gets 0, Green 1, Blue 2 and Yellow 3. Its guid is the lower-cased name, such as
        // "gem.red", and it gets its own prefab from GemPrefab.
        for (int i = 0; i < names.Length; i++)
        {
            var effects = new List<BaseEffectScriptable> { Damage(Enemy, Player, 2f) };
            if (manaGain.TryGetValue(names[i], out var mana))
            {
                effects.Add(Fields.New<IncreaseManaEffect>("manaScriptableObject", mana, "effectPower", Int(1)));
            }
            Gems[i] = Asset<GemScriptableObject>(names[i], "guid", "gem." + names[i].ToLowerInvariant(),
                "gemPrefab", GemPrefab(names[i]), "matchEffects", effects, "matchPriority", i);
        }

        // The board is 8 cells wide and 7 high with a buffer height of 7. The match priority list
        // holds every GemMatchPriority value in declaration order, and hints appear after 5
        // seconds and then every 5 seconds.
        BoardConfig = Asset<BoardConfig>("Board", "width", 8, "height", 7, "bufferHeight", 7,
            "matchPriority", new List<GemMatchPriority>((GemMatchPriority[])System.Enum.GetValues(typeof(GemMatchPriority))),
            "timeToShowHint", 5f, "hintInterval", 5f, "gems", Gems, "manaScriptableObjects", new[] { Fire, Water });
        CombineConfig = Asset<CombineConfig>("Combine");

        // Guard is passive and shields Player with 5. Claw consumes the turn and deals 4 to Player
        // from Enemy. Bite costs 3 Fire and deals 6 to Enemy from Pet1.
        Guard = Asset<AbilityScriptableObject>("Guard", "guid", "ability.guard", "isPassive", true, "power", Int(5),
            "effectScriptable", new BaseEffectScriptable[] { Fields.New<PlayerShieldEffect>("player", Player, "shield", Float(5f)) });
        Claw = Asset<AbilityScriptableObject>("Claw", "guid", "ability.claw", "consumesTurn", true, "power", Int(4),
            "effectScriptable", new BaseEffectScriptable[] { Damage(Player, Enemy, 4f) });
        Bite = Asset<AbilityScriptableObject>("Bite", "guid", "ability.bite", "mana", Fire, "cost", 3, "power", Int(6),
            "effectScriptable", new BaseEffectScriptable[] { Damage(Enemy, Pet1, 6f) });

        // Hero's health is 100 plus 10 per level, its level progression is 100 plus 50, and it
        // carries Guard as its one passive ability.
        Hero = Asset<PlayerObject>("Hero", "guid", "player.hero", "playerName", "Hero", "characterType", CharacterType.Player,
            "health", Int(100, 10), "levelProgression", Int(100, 50),
            "abilities", new[] { Fields.New<PlayerAbilityData>("ability", Guard, "isPassive", true) });
        // Sturdy has a single trait effect, paired with 1, which applies a health buff to Pet1.
        Sturdy = Asset<TraitObject>("Sturdy", "id", "trait.sturdy", "effectPowerPerRating", new List<(TraitEffectScriptableObject, int)>
            { (Asset<TraitEffectScriptableObject>("SturdyEffect", "effect", Fields.New<PassiveBuffPlayerHealth>("targetPlayer", Pet1)), 1) });
        Sprout = Asset<PlayerObject>("Sprout", "guid", "pet.sprout", "playerName", "Sprout", "characterType", CharacterType.Pet,
            "health", Int(40, 5), "levelProgression", Int(50, 25), "baseTraitObjects", new[] { Sturdy });
        // This field is set after Sprout's Asset call. That is safe only because Sprout's Awake is
        // held back until LoadPending.
        Sprout.abilityLoadout = Bite;
        // Wolf is an enemy that brings Sprout as its pet and carries Claw, configured with
        // noOfTurnsAbility Int(2).
        Wolf = Asset<PlayerObject>("Wolf", "guid", "enemy.wolf", "playerName", "Wolf", "characterType", CharacterType.Enemy, "petObject", Sprout,
            "health", Int(30, 5), "abilities", new[] { Fields.New<PlayerAbilityData>("ability", Claw, "noOfTurnsAbility", Int(2)) });

        // The pet tag goes to ItemSystem, and the currency tag goes to GoldPouch and to the shop's
        // single category.
        var petTag = Asset<ObjectTag>("Pet", "tagName", "Pet");
        var currencyTag = Asset<ObjectTag>("Currency", "tagName", "Currency");
        // Item derives the item id from the lower-cased name, so "Xp" becomes "item.xp".
        Xp = Item("Xp");
        Key = Item("Key");
        GemCurrency = Item("Gem");
        Essence = Item("Essence");
        Gold = Item("Gold");
        Meadows = Asset<SpawnGroup>("Meadows");
        // Herb is collectible in the Meadows spawn group and carries a taming catch effectiveness
        // of 100.
        Herb = Item("Herb", Fields.New<CollectibleDataComponent>("spawnGroups", new[] { Meadows }),
            Fields.New<TamingDataComponent>("catchEffectiveness", 100f));
        // Using a Potion deals 10 damage to Enemy from Player.
        Potion = Item("Potion", Fields.New<ItemEffectComponent>("itemEffects", new BaseEffectScriptable[] { Damage(Enemy, Player, 10f) },
            "sourcePlayer", Player, "targetPlayer", Enemy));
        // GoldPouch costs 5 GemCurrency and yields a bundle of 100 Gold.
        GoldPouch = Item("GoldPouch", Fields.New<ShopDataComponent>("cost", new CraftingItemEntry(GemCurrency, 5),
            "bundle", new CraftingItemEntry(Gold, 100)));
        // The tags are set after creation, but still before LoadPending wakes the item.
        Fields.Set(GoldPouch, "tags", new[] { currencyTag });
        // The recipe is a plain object, not an asset, so it never enters the pending queue. It
        // turns 2 Herb into 1 Potion.
        PotionRecipe = new CraftingRecipe
        {
            RecipeId = "recipe.potion",
            CraftedItem = new CraftingItemEntry(Potion, 1),
            RequiredItems = { new CraftingItemEntry(Herb, 2) }
        };

        var trophyTag = Asset<ObjectTag>("Trophy", "tagName", "Trophy");
        // The achievement has a single battle-win condition and a single reward tier holding 10
        // Gold.
        WinBattle = Asset<AchievementScriptableObject>("WinBattle", "achievementId", "achievement.win-battle",
            "completeConditions", new BaseAchievementConditionScriptable[] { Fields.New<AchievementConditionBattleWin>() },
            "rewards", new List<List<RewardData>> { new List<RewardData> { Fields.New<RewardData>("itemObject", Gold, "qty", 10) } },
            "tags", new[] { trophyTag });

        // Defeating the wolf gives 10 Xp and 5 Gold. The den uses this same loot for both its
        // first and its repeat rewards.
        WolfLoot = Asset<RewardObject>("WolfLoot", "id", "reward.wolf", "rewardData",
            new[] { Fields.New<RewardData>("itemObject", Xp, "qty", 10), Fields.New<RewardData>("itemObject", Gold, "qty", 5) });
        // The den lists one Wolf entry, respawns after 60 minutes and passes its own board config,
        // which is the shared BoardConfig.
        WolfDen = Asset<SpawnObject>("WolfDen", "spawnList", new[] { new SpawnObjectBase.EnemyData(Wolf, 1, 0.2f) }, "respawnTimerMins", 60,
            "rewardObject", WolfLoot, "initialRewardObject", WolfLoot, "boardConfig", BoardConfig, "unlocksZoneTeleporter", true);

        // BuildSystems runs last, because it needs the three tags and every item, player and
        // ability made above.
        BuildSystems(petTag, currencyTag, trophyTag);
    }

    /// <summary>Prefabs lie under an inactive root: they stay asleep until instantiated.</summary>
    public GameObject Prefab(string name)
    {
        // The root is made on the first call and deactivated before any child is added, so every
        // prefab under it is inactive in the hierarchy from the start.
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);
        }
        var prefab = new GameObject(name);
        prefab.transform.SetParent(prefabs, false);
        // Each prefab is recorded here so that SceneObjectFields can give it to PoolManager with a
        // count of 8. That list is converted when SceneObjectFields runs, so a prefab made after
        // that point is not stocked.
        Prefabs.Add(prefab);
        return prefab;
    }

    /// <summary>
    /// Stays null until the first Prefab call creates the shared root.
    /// </summary>
    private Transform prefabs;

    /// <summary>Every prefab made while the boot scene is built, for the pool to stock.</summary>
    public List<GameObject> Prefabs { get; } = new List<GameObject>();

    /// <summary>A blank gem view: its sprite, the selection frame, the disabled cover, the hint and the multiplier badge.</summary>
    private GameObject GemPrefab(string name)
    {
        // Prefabs are named after the gem, so Red becomes "GemRed".
        var gem = Prefab("Gem" + name);
        // This local helper parents each part under this gem rather than under the prefab root.
        GameObject Child(string childName)
        {
            var child = new GameObject(childName);
            child.transform.SetParent(gem.transform, false);
            return child;
        }
        // The badge object serves as the multiplier object itself and also holds its TextMeshPro
        // text.
        var badge = Child("Multiplier");
        // ??= creates the GemHint timeline only once, for the first gem. The other three gem
        // prefabs reuse that same asset, and since it comes from Asset during BuildAssets it is
        // queued like the rest.
        gem.AddComponent<GemView>().With("spriteRenderer", gem.AddComponent<SpriteRenderer>(),
            "tileSelector", Child("Selector").AddComponent<SpriteRenderer>(),
            "disabledSpriteRenderer", Child("Disabled").AddComponent<SpriteRenderer>(),
            "hintDirector", Child("Hint").AddComponent<PlayableDirector>().With("m_PlayableAsset", hintTimeline ??= Asset<TimelineAsset>("GemHint")),
            "multiplier", badge, "multiplierText", badge.AddComponent<TextMeshPro>());
        return gem;
    }

    /// <summary>
    /// Null until the first GemPrefab call, and shared by every gem prefab after that.
    /// </summary>
    private TimelineAsset hintTimeline;

    /// <summary>
    /// Builds a starting inventory entry from the item's ItemId and a quantity.
    /// </summary>
    private static NetworkMessages.ItemInventoryEntry Entry(ItemScriptableObject item, int qty) =>
        new NetworkMessages.ItemInventoryEntry(item.ItemId, qty);

    private ItemScriptableObject Item(string name, params BaseItemComponentScriptable[] components) =>
        Asset<ItemScriptableObject>(name, "itemId", "item." + name.ToLowerInvariant(), "itemName", name, "components", components);

    private void BuildSystems(ObjectTag petTag, ObjectTag currencyTag, ObjectTag trophyTag)
    {
        // One characters dictionary is shared by PlayerDatabase and GameStore, and SpawnManager
        // later reads it back through GameStore.characters.
        var characters = Asset<CharacterRuntimeDictionary>("Characters");
        // The battle loadout holds only Potion.
        ItemCollection = Asset<ItemCollection>("ItemCollection", "battleLoadout", new[] { Potion });
        // Fire is equipped to Pet1 and Water to Pet2, while Pet3 has no mana entry. The events
        // come from Event, so any other object asking for the same name gets the same asset.
        PetCollection = Asset<PetCollection>("PetCollection", "itemCollection", ItemCollection,
            "abilityLoadout", Asset<AbilityLoadoutData>("AbilityLoadout"),
            "equippedPets", new Dictionary<ManaScriptableObject, PlayerReference> { [Fire] = Pet1, [Water] = Pet2 },
            "gameEventPetCollectionChanged", Event<GameEvent>("PetCollectionChanged"),
            "gameEventPetEquipped", Event<GameEventString>("PetEquipped"),
            "gameEventPetUnequipped", Event<GameEventString>("PetUnequipped"),
            "gameEventPetLevelUp", Event<GameEventString>("PetLevelUp"),
            "gameEventPetFollowed", Event<GameEventString>("PetFollowed"),
            "gameEventPetUnfollowed", Event<GameEventString>("PetUnfollowed"),
            "gameEventPetReleased", Event<GameEventString>("PetReleased"),
            "gameEventPetCaptured", Event<GameEventString>("PetCaptured"),
            "gameEventPetEvolved", Event<GameEventString>("PetEvolved"),
            "gameEventErrorMessage", Event<GameEventErrorMessage>("ErrorMessage"));
        PlayerDatabase = Asset<PlayerDatabase>("PlayerDatabase", "playerReference", Player, "defaultPlayerObject", Hero,
            "characters", characters, "startingZone", Fields.New<SceneReference>("scenePath", "Assets/Scenes/Meadow.unity"));
        // The shop holds one item, GoldPouch, in one category keyed by the currency tag.
        var shopItemList = Asset<ShopItemList>("ShopItemList", "shopItems", new[] { GoldPouch },
            "shopCategories", new[] { Fields.New<ShopCategoryEntry>("tag", currencyTag, "name", "Currency") });
        var shopItemCollection = Asset<ShopItemCollection>("ShopItemCollection", "itemCollection", ItemCollection, "shopItemList", shopItemList);
        var achievementCollection = Asset<AchievementCollection>("AchievementCollection", "itemCollection", ItemCollection,
            "petCollection", PetCollection, "playerDatabase", PlayerDatabase);
        // This collection is handed only to GameStore here. BattleScene reads it back through
        // GameStore.FtueCollection.
        var ftueCollection = Asset<FtueCollection>("FtueCollection",
            "gameEventFtueDisableTrigger", Event<GameEventString>("FtueDisableTrigger"),
            "gameEventHideFtueDialog", Event<GameEvent>("HideFtueDialog"),
            "gameEventFtueShowDialog", Event<GameEventFtue>("FtueShowDialog"),
            "gameEventShowToolTipGem", Event<GameEventString>("ShowToolTipGem"),
            "gameEventFtueShowItemDialog", Event<GameEventInt>("FtueShowItemDialog"),
            "gameEventUIShowFtuePromptMask", Event<GameEventMask>("UIShowFtuePromptMask"));
        // SaveSystem owns the chest, crafting and notification collections. SpawnManager later
        // takes the chest collection from SaveSystem.ChestCollection.
        SaveSystem = Asset<SaveSystem>("SaveSystem", "playerDatabase", PlayerDatabase, "itemCollection", ItemCollection,
            "petCollection", PetCollection, "shopItemCollection", shopItemCollection,
            "chestCollection", Asset<ChestCollection>("ChestCollection", "itemCollection", ItemCollection),
            "craftingRecipeCollection", Asset<CraftingRecipeCollection>("CraftingRecipeCollection", "itemCollection", ItemCollection),
            "notificationCollection", Asset<NotificationCollection>("NotificationCollection",
                "manaPetTopics", new Dictionary<ManaScriptableObject, NotificationBadgeTopic>(),
                "petUnlockables", Asset<UnlockableCollection>("PetUnlockables", "saveKey", "PetUnlockables"),
                "inventoryUnlockables", Asset<UnlockableCollection>("InventoryUnlockables", "saveKey", "InventoryUnlockables"),
                "craftingUnlockables", Asset<UnlockableCollection>("CraftingUnlockables", "saveKey", "CraftingUnlockables"),
                "petCollection", PetCollection, "achievementCollection", achievementCollection,
                "shopItemCollection", shopItemCollection, "itemCollection", ItemCollection));
        // Both defaultBoardConfig and boardConfig start as the same BoardConfig. The ability
        // loadout is read back from PetCollection with Fields.Get, so GameStore and PetCollection
        // share one AbilityLoadout asset.
        GameStore = Asset<GameStore>("GameStore", "defaultBoardConfig", BoardConfig, "boardConfig", BoardConfig,
            "player", Player, "enemy", Enemy, "pet1", Pet1, "pet2", Pet2, "pet3", Pet3,
            "gameEventBoardAllowMove", Event<GameEvent>("BoardAllowMove"), "gameEventDisallowMove", Event<GameEvent>("BoardDisallowMove"),
            "characters", characters, "abilityData", Asset<AbilitySystem>("AbilitySystem", "abilitiesInGame", new[] { Guard, Claw, Bite }),
            "AbilityLoadoutData", Fields.Get(PetCollection, "abilityLoadout"), "achievementCollection", achievementCollection,
            "ftueCollection", ftueCollection, "gemSystem", Asset<GemSystem>("GemSystem", "allGemsInGame", Gems));
        // Zone 1 has a pool containing only Herb, with weight 1. The starting inventory is 100
        // Gold, 0 Essence, 10 GemCurrency, 2 Herb and 1 Potion, and the 2 Herb exactly cover one
        // PotionRecipe.
        Database = Asset<Database>("Database", "shopItemList", shopItemList, "startingPet", Sprout,
            "recipeTable", Asset<RecipeTable>("RecipeTable", "recipes", new[] { PotionRecipe }),
            "collectiblePoolTable", Asset<CollectiblePoolTable>("CollectiblePoolTable", "collectiblePool",
                new[] { new CollectiblePoolEntry { ZoneId = 1, Pool = new List<CollectibleItemEntry> { new CollectibleItemEntry { Item = Herb, Weight = 1 } } } }),
            "startingInventory", new[] { Entry(Gold, 100), Entry(Essence, 0), Entry(GemCurrency, 10), Entry(Herb, 2), Entry(Potion, 1) });
        // Entries alternate a field name and its value, and the whole array is passed unchanged as
        // Boot's fields in Build.
        systems = new object[]
        {
            "app", Asset<App>("App"),
            "database", Database,
            "achievementSystem", Asset<AchievementSystem>("AchievementSystem", "allAchievements", new[] { WinBattle },
                "dailyTag", Asset<ObjectTag>("Daily", "tagName", "Daily"), "trophyTag", trophyTag),
            "awardSystem", Asset<AwardSystem>("AwardSystem", "itemCollection", ItemCollection, "petCollection", PetCollection),
            "ftueSystem", Asset<FtueSystem>("FtueSystem"),
            "itemConversion", Asset<ItemConversion>("ItemConversion"),
            "itemSystem", Asset<ItemSystem>("ItemSystem", "itemsInGame", new[] { Xp, Key, GemCurrency, Essence, Gold, Herb, Potion, GoldPouch },
                "xp", Xp, "key", Key, "gem", GemCurrency, "softCurrency1", Essence, "softCurrency2", Gold, "petTag", petTag),
            "petProgressionSystem", Asset<PetProgressionSystem>("PetProgressionSystem", "progressionByRarity", new Dictionary<RarityType, PetProgressionData>
                { [RarityType.Common] = Fields.New<PetProgressionData>("petFoodRequired", Int(10), "evolveForRelease", Int(7), "catchResistance", Float(1f),
                    "evolveCost", Fields.New<ProgressionTableInt>("values", new List<int> { 0, 3 })) }),
            "playerSystem", Asset<PlayerSystem>("PlayerSystem", "playersInGame", new[] { Hero, Wolf, Sprout }),
            "saveSystem", SaveSystem,
            "rewardSystem", Asset<RewardSystem>("RewardSystem", "rewardObjects", new[] { WolfLoot }),
            "targetingSystem", Asset<TargetingSystem>("TargetingSystem",
                "requestGemSelection", Event<GameEventString>("RequestGemSelection"),
                "gemSelectedEvent", Event<GameEventVector2Int>("GemSelected"),
                "cancelGemSelection", Event<GameEvent>("CancelGemSelection")),
            "traitSystem", Asset<TraitSystem>("TraitSystem", "allTraits", new[] { Sturdy }, "traitPetGatcha", Fields.New<TraitPetGatcha>(
                "petTraitPool", new Dictionary<PlayerObject, TraitPoolEntry[]>
                { [Sprout] = new[] { Fields.New<TraitPoolEntry>("pool", new List<(TraitObject, int)> { (Sturdy, 1) }) } })),
            "gameStore", GameStore,
            "visualSystem", Asset<VisualSystem>("VisualSystem"),
        };
    }

    /// <summary>
    /// Stays null until BuildSystems fills it, and it is read only when Boot is created.
    /// </summary>
    private object[] systems;

    private void BuildCameras()
    {
        // The camera gets no fields here, so its tag, size and pose are set after SceneObject has
        // already activated it.
        WorldCamera = SceneObject<Camera>("WorldCamera");
        WorldCamera.tag = "MainCamera";
        WorldCamera.orthographicSize = 20f;
        WorldCamera.transform.SetPositionAndRotation(new Vector3(0f, 50f, 0f), Quaternion.Euler(90f, 0f, 0f));
        BattleCamera = SceneObject<Camera>("BattleCamera");
        BattleCamera.orthographicSize = 8f;
        // The battle camera keeps the default rotation and sits 10 units back along z at a height
        // of 3.5.
        BattleCamera.transform.position = new Vector3(0f, 3.5f, -10f);
        var virtualCameras = new VirtualCameraDictionary();
        // One virtual camera is made for each of the four scenes and named after it, such as
        // "WorldVirtualCamera".
        foreach (var scene in new[] { GameStateManager.eScene.World, GameStateManager.eScene.Battle, GameStateManager.eScene.UI,
                     GameStateManager.eScene.Pet_Battle })
        {
            virtualCameras[scene] = SceneObject<CinemachineVirtualCamera>(scene + "VirtualCamera");
        }
        // Only World and Battle map to real cameras; UI and Pet_Battle get a virtual camera but no
        // Camera entry. The blend list starts with two default instructions.
        SceneObject<CameraManager>("CameraManager", "virtualCameraDictionary", virtualCameras,
            "cameraDictionary", new CameraDictionary { [GameStateManager.eScene.World] = WorldCamera, [GameStateManager.eScene.Battle] = BattleCamera },
            "blendList", SceneObject<CinemachineBlendListCamera>("BlendList", "m_Instructions", new CinemachineBlendListCamera.Instruction[2]));
    }

    /// <summary>A scene object: created inactive, fields set, then activated (Awake, OnEnable).</summary>
    public static T SceneObject<T>(string name, params object[] fields) where T : Component =>
        (T)SceneObject(typeof(T), fields, name);

    public static Component SceneObject(System.Type type, object[] fields, string name = null)
    {
        // When no name is given, the object takes the component type's name.
        var gameObject = new GameObject(name ?? type.Name);
        // The object is deactivated before AddComponent, so Awake waits until With has set the
        // fields. SetActive(true) then runs Awake and OnEnable.
        gameObject.SetActive(false);
        var component = gameObject.AddComponent(type).With(fields);
        gameObject.SetActive(true);
        return component;
    }

    /// <summary>The managers beside Boot: the splash, the texts, the pool, the game state, and the world's spawns and collectibles.</summary>
    private (System.Type, object[])[] SceneObjectFields() => new[]
    {
        (typeof(Splash), new object[0]),
        (typeof(LocalizationManager), new object[0]),
        (typeof(GPGSManager), new object[0]),
        (typeof(PoolManager), new object[] { "poolableObjects", Prefabs.ConvertAll(prefab => new PoolItem { prefab = prefab, poolCount = 8 }) }),
        (typeof(GameStateManager), new object[] { "playerDatabase", PlayerDatabase,
            "gameEventBattleStart", Event<GameEventInt>("BattleStart"), "gameEventReturnToWorld", Event<GameEvent>("ReturnToWorld"),
            "gameEventChangeZone", Event<GameEventString>("ChangeZone") }),
        (typeof(SpawnManager), new object[] { "characters", GameStore.characters,
            "gameEventPlayerSpawned", Event<GameEvent>("PlayerSpawned"), "chestCollection", SaveSystem.ChestCollection }),
        (typeof(CollectibleSpawnManager), new object[] {
            "spawnAreaSet", Asset<CollectibleSpawnAreaRuntimeSet>("CollectibleSpawnAreas"),
            "spawnedCollectibles", Asset<SpawnedCollectibles>("SpawnedCollectibles") }),
    };
}
