/*
 * Serves as the scene's root singleton, holding the App and the game's systems and scriptable
 * assets wired in the Inspector and exposing them so other code can reach them through
 * Boot.Instance. On Awake it initializes App and the trait system and hooks the quit request.
 * Quitting, Escape and app pause all end in GameStore.SaveData, and a quit is held back until that
 * save reports back.
 */
using JetBrains.Annotations;
using UnityEngine;

public class Boot : Singleton<Boot>
{
    [SerializeField, NotNull]
    private App app;

    [SerializeField, NotNull]
    private PuzzleMMOServer.Database database;

    [SerializeField, NotNull]
    private AchievementSystem achievementSystem;

    [SerializeField, NotNull]
    private AwardSystem awardSystem;

    [SerializeField, NotNull]
    private FtueSystem ftueSystem;

    [SerializeField, NotNull]
    private ItemConversion itemConversion;

    [SerializeField, NotNull]
    private ItemSystem itemSystem;

    [SerializeField, NotNull]
    private PetProgressionSystem petProgressionSystem;

    [SerializeField, NotNull]
    private PlayerSystem playerSystem;

    [SerializeField, NotNull]
    private SaveSystem saveSystem;

    [SerializeField, NotNull]
    private RewardSystem rewardSystem;

    [SerializeField, NotNull]
    private TargetingSystem targetingSystem;

    [SerializeField, NotNull]
    private TraitSystem traitSystem;

    [SerializeField, NotNull]
    private GameStore gameStore;

    [SerializeField, NotNull]
    private VisualSystem visualSystem;
    
    /// <summary>
    /// Read-only accessors are the route other code takes to these systems, as GameStore does with
    /// Boot.Instance.SaveSystem and Boot.Instance.FtueSystem.
    /// </summary>
    public App App => app;
    public PuzzleMMOServer.Database Database => database;
    public AchievementSystem AchievementSystem => achievementSystem;
    public AwardSystem AwardSystem => awardSystem;
    public FtueSystem FtueSystem => ftueSystem;
    public ItemConversion ItemConversion => itemConversion;
    public ItemSystem ItemSystem => itemSystem;
    public PetProgressionSystem PetProgressionSystem => petProgressionSystem;
    public PlayerSystem PlayerSystem => playerSystem;
    public SaveSystem SaveSystem => saveSystem;
    public RewardSystem RewardSystem => rewardSystem;
    public TargetingSystem TargetingSystem => targetingSystem;
    public TraitSystem TraitSystem => traitSystem;
    public GameStore GameStore => gameStore;
    public VisualSystem VisualSystem => visualSystem;



    protected override void Awake()
    {
        // The base singleton Awake runs before App and trait setup, so those inits run only after
        // the base step.
        base.Awake();
        app.Init();
        
        // Trait stuff
        traitSystem.Init();

        // Unity cancels a quit request when any wantsToQuit handler returns false. The first
        // request is cancelled while the save runs; the save's callback quits again.
        Application.wantsToQuit += WantsToQuit;
    }

    private bool isQuitSaveStarted;

    /// <summary>
    /// The flag makes the handler cancel exactly one quit request: the save's callback calls
    /// Application.Quit, which asks again, and this time the handler returns true and the quit goes
    /// ahead.
    /// </summary>
    private bool WantsToQuit()
    {
        if (isQuitSaveStarted) return true;
        isQuitSaveStarted = true;
        GameStore.SaveData(Application.Quit);
        return false;
    }

    /// <summary>
    /// Unity calls this when quitting actually proceeds; it starts another save with
    /// Application.Quit as its callback and then lets App save its options.
    /// </summary>
    public void OnApplicationQuit()
    {
        Debug.Log("``Application Quit!");
        // SaveJson
        GameStore.SaveData(Application.Quit);
        // Save options
        app.OnApplicationQuit();
    }
    public void OnApplicationPause(bool pause)
    {
        // Saves only when going into the background, not on resume, and only once GameStateManager
        // reports ready; no callback is passed.
        if (pause && GameStateManager.Instance.IsReady)
        {
            Debug.Log("``Application Paused!");
            GameStore.SaveData();
        }
    }

    protected void Update()
    {
        visualSystem.Update();
        
        // Application.Quit raises wantsToQuit, so Escape also goes through the save-before-quit
        // path above.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit(); // Quit the game
        }
    }
}
