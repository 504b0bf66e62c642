/*
 * Holds the shared runtime state for a puzzle match on one ScriptableObject asset: simulation
 * states changed through Dispatcher actions, the visual lists built from them, board and visual
 * components assigned at runtime, and configuration assets. LoginAndLoadDb runs first-time setup,
 * dispatches a login notification and chains login, database load and save-system setup.
 * Initialize then resets players, mana and triggers, generates the board and tracks whether the
 * visual board accepts input. SaveData saves locally, then on the server, then notifies logout.
 * Lookup helpers and the tooltip search read these states through gem grid positions and ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Google.Protobuf;
using Google.Protobuf.Collections;
using NetworkMessages;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UniRx;
using UnityEngine;

[CreateAssetMenu(fileName = "GameStore", menuName = "Systems/GameStore", order = 0)]
public class GameStore : ScriptableObject
{
    #region Runtime States
    /// <summary>
    /// Visual lists are runtime-only (NonSerialized keeps them out of the asset); ShowInInspector
    /// lets Odin display them during play.
    /// </summary>
    [NonSerialized] [ShowInInspector] public List<ManaVisual> manaVisualState = new List<ManaVisual>();
    [NonSerialized] [ShowInInspector] public List<AbilityVisual> abilityVisualState = new List<AbilityVisual>();
    [NonSerialized] [ShowInInspector] public List<PlayerAbilityVisual> playerAbilityVisualState = new List<PlayerAbilityVisual>();
    
    // Simulation
    [NonSerialized][ShowInInspector]public RootSimulationState rootSimulationState = new RootSimulationState();
    /// <summary>
    /// Simulation states are changed by dispatching action objects to them, as InitMana and
    /// ResetMana do for mana.
    /// </summary>
    [NonSerialized][ShowInInspector]public GemSimulationState gemSimulationState = new GemSimulationState();
    [NonSerialized][ShowInInspector]public PlayerEntityState playerEntityState = new PlayerEntityState();
    [NonSerialized][ShowInInspector]public PlayerAbilitySimulationState playerAbilityState = new PlayerAbilitySimulationState();
    [NonSerialized][ShowInInspector]public AbilitySimulationState abilitySimulationState = new AbilitySimulationState();
    [NonSerialized] [ShowInInspector] public ItemSimulationState itemSimulationState = new ItemSimulationState();
    [NonSerialized][ShowInInspector]public ManaSimulationState manaSimulationState = new ManaSimulationState();
    [NonSerialized][ShowInInspector]public NotificationSimulationState notificationSimulationState = new NotificationSimulationState();
    [NonSerialized][ShowInInspector]public TriggerSimulationState triggerSimulationState = new TriggerSimulationState();
    #endregion
    #region Game Components

    /// <summary>
    /// These components are not serialized, so other code must assign them before Initialize,
    /// ResetPlayers or IsInteractable run, since those methods call into them directly.
    /// </summary>
    [NonSerialized]
    public Board board;
    [NonSerialized]
    public BoardControl boardControl;
    [NonSerialized]
    public VisualController VisualController;
    #endregion
    #region ScriptableObjects For Game(Feature Oriented)

    /// <summary>
    /// Fallback used by SetBoardConfig when it is given null; boardConfig supplies the mana list,
    /// grid width and height and the enemy gem set.
    /// </summary>
    [SerializeField]
    private BoardConfig defaultBoardConfig;
    [SerializeField]
    private BoardConfig boardConfig;
    [SerializeField]
    private PlayerReference player;
    [SerializeField]
    private PlayerReference enemy;
    [SerializeField]
    private PlayerReference pet1;
    [SerializeField]
    private PlayerReference pet2;
    [SerializeField]
    private PlayerReference pet3;
    /// <summary>
    /// Replaced wholesale by SetEnemyList with a copy of the caller's list.
    /// </summary>
    [NonSerialized, ShowInInspector]
    private List<PlayerEntity> enemyList = new List<PlayerEntity>();
    
    [SerializeField]
    private GameEvent gameEventBoardAllowMove;
    [SerializeField]
    private GameEvent gameEventDisallowMove;
    public PlayerReference Player => player;
    public PlayerReference Enemy => enemy;
    public PlayerReference Pet1 => pet1;
    public PlayerReference Pet2 => pet2;
    public PlayerReference Pet3 => pet3;
    public List<PlayerEntity> EnemyList => enemyList;
    
    #endregion
    
    #region General Scriptable Objects
    [SerializeField]
    public CharacterRuntimeDictionary characters;
    [SerializeField]
    public AbilitySystem abilityData;
    [SerializeField]
    public AbilityLoadoutData AbilityLoadoutData;
    [SerializeField]
    private AchievementCollection achievementCollection;
    [SerializeField]
    private FtueCollection ftueCollection;
    [SerializeField]
    private GemSystem gemSystem;
    // Hardcoded for now
    public const int PlayerLevel = 1;
    #endregion
    
    #region Properties
    /// <summary>
    /// Starts false and changes only through the VisualController subscriptions made in Initialize.
    /// </summary>
    private bool isVisualBoardInteractable;
    public AchievementCollection AchievementCollection => achievementCollection;
    public FtueCollection FtueCollection => ftueCollection;
    public BoardConfig BoardConfig => boardConfig;
    public List<GemScriptableObject> AllGemsInGame => gemSystem.AllGemsInGame;
    #endregion
    /// <summary>
    /// Holds the subscriptions made in Initialize; clearing it first disposes the old ones so
    /// repeated Initialize calls do not stack duplicate handlers.
    /// </summary>
    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    /// <summary>
    /// SetCapacity reserves room for 500 tweeners and 50 sequences up front.
    /// </summary>
    private void Init()
    {
        // Init Logger
        SRDebug.Init();
        // Init Dotween
        DOTween.Init().SetCapacity(500, 50);
        // Create states
        Boot.Instance.GameStore.CreateStates();
    }

    /// <summary>
    /// Init and the login notification run immediately on call; each ContinueWith step starts from
    /// the previous step's result, so databases load only after login and the save system
    /// initializes only after the load.
    /// </summary>
    public IObservable<Unit> LoginAndLoadDb()
    {
        // Initialize Logger
        Init();
        
        // Display Login in notificationSystem
        Dispatcher.Dispatch(notificationSimulationState, new NotificationActionPlayerLogin());
        
        return Networking.GameServer.LoginRequest()
            .ContinueWith(_ => Boot.Instance.SaveSystem.LoadDatabases())
            .ContinueWith(_ => Boot.Instance.SaveSystem.Initialize());
    }

    /// <summary>
    /// The server save request is made only after the local save emits, and the logout notification
    /// and callback run only after the server responds; the pause path passes no callback, the quit
    /// path passes Application.Quit.
    /// </summary>
    public void SaveData(Action callback = null)
    {
        Boot.Instance.SaveSystem.Save()
            .Subscribe(_ =>
            {
                Networking.GameServer.GetPlayerService().RequestSavePlayerData()
                    .Subscribe(message =>
                    {
                        
                        // Display Logout in notificationSystem
                        Dispatcher.Dispatch(notificationSimulationState, new NotificationActionPlayerLogout());
                        callback?.Invoke();
                    });    
            });
    }
    

    /// <summary>
    /// Resets all five player references before the visual players, so VisualController must
    /// already be assigned.
    /// </summary>
    public void ResetPlayers()
    {
        this.Player.Reset();
        this.Enemy.Reset();
        this.Pet1.Reset();
        this.Pet2.Reset();
        this.Pet3.Reset();
        this.VisualController.ResetPlayers();
    }

    /// <summary>
    /// Builds one create action per mana asset in boardConfig, each with a fresh GUID id, its
    /// initial mana and the asset's Guid; with three mana assets this yields three simulations. The
    /// visual list is then rebuilt from the simulations' keys so each visual shares its
    /// simulation's id.
    /// </summary>
    private void InitMana()
    {
        // Setting Defaults
        ManasActionCreate manasActionCreate = new ManasActionCreate
        {
            ManaActions = boardConfig.ManaScriptableObjects.Select(mana => new ManaActionCreate()
            {
                Id = Guid.NewGuid().ToString(),
                InitialMana = mana.InitialMana,
                ManaScript = mana.Guid
            })
        };
        Dispatcher.Dispatch(manaSimulationState, manasActionCreate);

        // Update Mana Visual
        Boot.Instance.GameStore.manaVisualState = Boot.Instance.GameStore.manaSimulationState
            .ManaSimulations.Select(manaSimulation =>
                new ManaVisual(manaSimulation.Key, manaSimulation.Value.ManaScript))
            .ToList();
    }

    /// <summary>
    /// Linear search over the simulations; returns null when no simulation uses this mana asset.
    /// </summary>
    public ManaSimulation GetManaSimulation(ManaScriptableObject mana)
    {
        return manaSimulationState.ManaSimulations.Values.FirstOrDefault(manaSimulation =>
            manaSimulation.ManaScript == mana);
    }
    public ManaVisual GetManaVisual(ManaScriptableObject mana)
    {
        return manaVisualState.FirstOrDefault(manaVisual =>
            manaVisual.ManaScript == mana);
    }
    public ManaVisual GetManaVisual(string id)
    {
        return manaVisualState.FirstOrDefault(manaVisual =>
            manaVisual.Id == id);
    }
    
    /// <summary>
    /// Indexes the collection directly instead of searching, so a missing id is left to the
    /// collection's indexer rather than turned into null as in the visual lookups.
    /// </summary>
    public AbilitySimulation GetAbilitySimulation(string simulationId)
    {
        return abilitySimulationState.AbilitySimulations[simulationId];
    }

    public AbilityVisual GetAbilityVisual(string id)
    {
        return abilityVisualState.FirstOrDefault(ability => ability.Guid == id);
    }

    public PlayerAbility GetPlayerAbility(string abilityId)
    {
        return playerAbilityState.PlayerAbilities[abilityId];
    }

    public PlayerAbilityVisual GetPlayerAbilityVisual(string abilityId)
    {
        return playerAbilityVisualState.FirstOrDefault(ability => ability.Id == abilityId);
    }
    
    public AbilityScriptableObject GetAbilityScript(string id)
    {
        return abilityData.GetAbility(id);
    }
    public MatchEffectsObject GetMatchEffects(string id)
    {
        return ftueCollection.AllMatchEffects.FirstOrDefault(effect => effect.Guid == id);
    }
    
    /// <summary>
    /// Static lookup by Guid among PlayerSystem's players; null when none matches.
    /// </summary>
    public static PlayerObject GetPlayerObject(string id)
    {
        return Boot.Instance.PlayerSystem.PlayersInGame.FirstOrDefault(playerScript => playerScript.Guid == id);
    }
    
    /// <summary>
    /// The state is indexed [column, row] and empty cells are skipped by the null check; a 7 by 8
    /// board checks 56 cells.
    /// </summary>
    public int NoOfGemsInBoard(GemScriptableObject gem)
    {
        int noOfGems = 0;
        for (int i = 0; i < BoardConfig.Width; i++)
        {
            for (int j = 0; j < BoardConfig.Height; j++)
            {
                if (gemSimulationState[i, j]?.GemScript == gem)
                {
                    noOfGems++;
                }
            }
        }

        return noOfGems;
    }
    
    /// <summary>
    /// Only mana state is created here; the other states start as the instances made at field
    /// initialization.
    /// </summary>
    public void CreateStates()
    {
        InitMana();
    }

    /// <summary>
    /// Order matters: old subscriptions go before new ones are added, triggers, players and mana
    /// are cleared before the board is generated, and the allow-move event is raised last so
    /// listeners see a ready board.
    /// </summary>
    public void Initialize()
    {
        compositeDisposable.Clear();

        this.VisualController
            .OnDisallowInteraction
            .AsObservable()
            .Subscribe(_ =>
            {
                isVisualBoardInteractable = false;
                gameEventDisallowMove.Raise();
            })
            .AddTo(compositeDisposable);

        this.VisualController
            .OnAllowInteraction
            .AsObservable()
            .Subscribe(lane =>
            {
                isVisualBoardInteractable = true;
                gameEventBoardAllowMove.Raise();
            })
            .AddTo(compositeDisposable);
        
        TriggerSimulationState.ClearTriggers();
        ResetPlayers();
        ResetMana();
        this.board.GenerateBoard();
        // This raise does not set isVisualBoardInteractable, so IsInteractable stays false until
        // VisualController signals allow interaction.
        gameEventBoardAllowMove.Raise();
    }

    /// <summary>
    /// Sets each mana to 0 through update actions rather than recreating simulations, so existing
    /// ids and the visuals bound to them stay valid.
    /// </summary>
    private void ResetMana()
    {
        foreach (KeyValuePair<string, ManaSimulation> manaSimulationKeyValuePair in manaSimulationState.ManaSimulations)
        {
            Dispatcher.Dispatch(manaSimulationState, new ManaActionUpdate
            {
                Id = manaSimulationKeyValuePair.Value.Id,
                Mana = 0
            });
        }
    }
    
    /// <summary>
    /// Needs both the visual layer's permission and the board's own state.
    /// </summary>
    public bool IsInteractable()
    {
        return isVisualBoardInteractable && board.IsInteractable();
    }

    public bool IsEnemyGem(GemScriptableObject gem)
    {
        return boardConfig.EnemyGems.Contains(gem);
    }

    /// <summary>
    /// Checks only the three pets, in order pet1, pet2, pet3, returning the first whose loadout
    /// Guid matches; the player and enemy are not checked, and null means no pet owns the ability.
    /// </summary>
    public string GetCaster(string abilityId)
    {
        if (pet1.AbilityLoadout != null && pet1.AbilityLoadout.Guid == abilityId)
        {
            return pet1.PlayerEntityId;
        }

        if (pet2.AbilityLoadout != null && pet2.AbilityLoadout.Guid == abilityId)
        {
            return pet2.PlayerEntityId;
        }

        if (pet3.AbilityLoadout != null && pet3.AbilityLoadout.Guid == abilityId)
        {
            return pet3.PlayerEntityId;
        }

        return null;
    }

    /// <summary>
    /// Copies the list so later changes by the caller do not affect it; First throws on an empty
    /// list, so at least one enemy is required.
    /// </summary>
    public void SetEnemyList(List<PlayerEntity> listOfEnemies)
    {
        enemyList = new List<PlayerEntity>(listOfEnemies);
        enemy.SetReference(enemyList.First());
    }

    /// <summary>
    /// Walks the abilities in order and returns true with the first one linked to this gem: a
    /// direct effect match, a chain effect on a chained gem, effects nested in create, replace or
    /// give gem effects, or special gem health on a gem that has health. triggeredAbilities stays
    /// null when none match.
    /// </summary>
    private bool IsEffectSeen(List<AbilityScriptableObject> newAbilities, IGemSimulation gem, out AbilityScriptableObject triggeredAbilities)
    {
        triggeredAbilities = null;
        List<BaseEffectScriptable> gemApplyEffects = gem.GetAllEffects();
        foreach (AbilityScriptableObject newAbility in newAbilities)
        {
            
            // Normal Effect
            if (newAbility.EffectScriptable.Intersect(gemApplyEffects).Any()) {
                triggeredAbilities = newAbility;
                return true;
            }
            
            // Chain Special
            if (gem.ChainHealth > 0)
            {
                if (newAbility.EffectScriptable.OfType<ChainGemEffect>().FirstOrDefault() != null)
                {
                    triggeredAbilities = newAbility;
                    return true;
                }
                if (newAbility.EffectScriptable.OfType<ChainGemEffectAt>().FirstOrDefault() != null)
                {
                    triggeredAbilities = newAbility;
                    return true;
                }
            }
            
            var createGem =newAbility.EffectScriptable.OfType<CreateGemEffect>().ToList();
            if (createGem.SelectMany(effect => effect.GetAllEffects()).Intersect(gemApplyEffects).Any())
            {
                triggeredAbilities = newAbility;
                return true;
            }
            var createGemSet =newAbility.EffectScriptable.OfType<CreateGemSetEffect>().ToList();
            if (createGemSet.SelectMany(effect => effect.GetAllEffects()).Intersect(gemApplyEffects).Any())
            {
                triggeredAbilities = newAbility;
                return true;
            }
            var createGemSetAt =newAbility.EffectScriptable.OfType<CreateGemSetAtEffect>().ToList();
            if (createGemSetAt.SelectMany(effect => effect.GetAllEffects()).Intersect(gemApplyEffects).Any())
            {
                triggeredAbilities = newAbility;
                return true;
            }
            
            // Replace Gem Effect
            if (newAbility.EffectScriptable.OfType<ReplaceGems>().ToList().SelectMany(effect => effect.GetAllEffects()).Intersect(gemApplyEffects).Any())
            {
                triggeredAbilities = newAbility;
                return true;
            }
            
            // Check Gem Health
            if (gem.GemHealth > -1)
            {
                if (createGem.Where(effect => effect.HasSpecialGemHealth()).Any())
                {
                    triggeredAbilities = newAbility;
                    return true;
                }
                if (createGemSet.Where(effect => effect.HasSpecialGemHealth()).Any())
                {
                    triggeredAbilities = newAbility;
                    return true;
                }
                if (createGemSetAt.Where(effect => effect.HasSpecialGemHealth()).Any())
                {
                    triggeredAbilities = newAbility;
                    return true;
                }
            }
            
            if (newAbility.EffectScriptable.OfType<GiveGemsEffect>().ToList().SelectMany(effect => effect.GetAllEffects()).Intersect(gemApplyEffects).Any())
            {
                triggeredAbilities = newAbility;
                return true;
            }
            
            
            
        }
        
        return false;
    }

    /// <summary>
    /// Picks enemy abilities or the player's plus all three pets', minus the FTUE default
    /// exclusions and those already recorded as triggered. Scans row by row, collecting every
    /// matching position, and keeps the ability of the first match in that order. Returns whether
    /// any gem matched.
    /// </summary>
    public bool FindNewGemToTriggerToolTip(bool isEnemy, out List<Vector2Int> triggeredGemPos, out AbilityScriptableObject triggeredAbility, out string gemId)
    {
        triggeredAbility = null;
        gemId = null;
        triggeredGemPos = new List<Vector2Int>();
        var newGems = new List<Tuple<int, string>>();
        var validAbilities = isEnemy 
            ? this.enemy.Abilities.Select(x => x.AbilityScript) 
            : this.player.Abilities.Concat(pet1.Abilities)
                .Concat(pet2.Abilities).Concat(pet3.Abilities)
                .Select(x => x.AbilityScript);

        var invalidAbilities = Boot.Instance.FtueSystem
            .FtueDefaultGemToolTipExcludedAbilities
            .Concat(FtueCollection.FtueGemToolTipTriggeredAbilities);

        var abilitiesToCheck = validAbilities.Except(invalidAbilities).ToList();
        
        for (int y = 0; y < BoardConfig.Height; y++)
        {
            for (int x = 0; x < BoardConfig.Width; x++)
            {
                var gem = gemSimulationState[x, y];
                if (gem != null && IsEffectSeen(abilitiesToCheck, gem, out var newAbility))
                {
                    if (triggeredAbility == null && newAbility != null )
                    {
                        triggeredAbility = newAbility;
                    }
                    triggeredGemPos.Add(new Vector2Int(x,y));
                    newGems.Add(new Tuple<int, string>(x, gem.Id));
                }
            }
        }

        // Prioritize gems close to the center first
        if (newGems.Any())
        {
            // Integer division: width 7 gives center 3, so gems in columns 1 and 5 tie at distance
            // 2; OrderBy is stable, so the earlier scanned gem wins.
            int center = BoardConfig.Width/2;
            gemId = newGems.OrderBy(pair => Mathf.Abs(pair.Item1-center)).First().Item2;
        }
        
        return triggeredGemPos.Any();
    }

    public void SetBoardConfig(BoardConfig boardConfig)
    {
        // Unity's overloaded != also treats a destroyed asset as null, so that case falls back to
        // the default config too.
        this.boardConfig = boardConfig != null ? boardConfig : defaultBoardConfig;
    }
}
