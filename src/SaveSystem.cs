using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Loads, initialises and saves every collection of the player's data, through the game server.
/// </summary>
[CreateAssetMenu(menuName = "Systems/SaveSystem")]
public class SaveSystem : ScriptableObject
{
    [SerializeField]
    private PlayerDatabase playerDatabase;
    [SerializeField]
    private ItemCollection itemCollection;
    [SerializeField]
    private PetCollection petCollection;
    [SerializeField]
    private ChestCollection chestCollection;
    [SerializeField]
    private NotificationCollection notificationCollection;
    [SerializeField]
    private ShopItemCollection shopItemCollection;
    [SerializeField]
    private CraftingRecipeCollection craftingRecipeCollection;

    [NonSerialized]
    private readonly BoolReactiveProperty isLoadingCompleted = new BoolReactiveProperty(false);

    public ItemCollection ItemCollection => itemCollection;
    public PetCollection PetCollection => petCollection;
    public ChestCollection ChestCollection => chestCollection;
    /// <summary>
    /// Turns true once every collection has loaded and been initialised.
    /// </summary>
    public IReadOnlyReactiveProperty<bool> IsLoadingCompleted => isLoadingCompleted;

    /// <summary>
    /// One after the other: items come before pets, which look up their food and essence items,
    /// and pets before notifications, which prune unlocks of pets no longer held.
    /// </summary>
    public IObservable<Unit> LoadDatabases()
    {
        var gameStore = Boot.Instance.GameStore;
        return playerDatabase.LoadDatabase()
            .ContinueWith(_ => itemCollection.LoadDatabase())
            .ContinueWith(_ => petCollection.LoadDatabase())
            .ContinueWith(_ => chestCollection.LoadDatabase())
            .ContinueWith(_ => gameStore.AchievementCollection.LoadDatabase())
            .ContinueWith(_ => gameStore.FtueCollection.LoadDatabase())
            .ContinueWith(_ => notificationCollection.LoadDatabase())
            .ContinueWith(_ => shopItemCollection.LoadDatabase())
            .ContinueWith(_ => craftingRecipeCollection.LoadDatabase())
            .ContinueWith(_ => LoadSpawnData());
    }

    public IObservable<Unit> Initialize()
    {
        Boot.Instance.GameStore.FtueCollection.Initialize();
        notificationCollection.Initialize();
        isLoadingCompleted.Value = true;
        return Observable.ReturnUnit();
    }

    /// <summary>
    /// Completes once the player, pets, notifications and spawn data have been sent to the server.
    /// </summary>
    public IObservable<Unit> Save()
    {
        itemCollection.SaveDatabase();
        chestCollection.SaveDatabase();
        return Observable.WhenAll(
            playerDatabase.SaveDatabase(),
            petCollection.SaveDatabase(),
            notificationCollection.SaveDatabase(),
            SaveSpawnData());
    }

    /// <summary>
    /// The spawn data belongs to the SpawnManager of the scene; without one there is none to load.
    /// </summary>
    private static IObservable<Unit> LoadSpawnData()
    {
        var spawnManager = Singleton<SpawnManager>.Instance;
        return spawnManager != null ? spawnManager.Load() : Observable.ReturnUnit();
    }

    private static IObservable<Unit> SaveSpawnData()
    {
        var spawnManager = Singleton<SpawnManager>.Instance;
        return spawnManager != null ? spawnManager.SaveDatabase() : Observable.ReturnUnit();
    }
}
