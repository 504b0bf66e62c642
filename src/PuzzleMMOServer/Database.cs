/*
 * Reads the player's save as protobuf bytes, taking the cloud copy first, then the local file,
 * then an empty save, and keeps it in the static PlayerSaveGame. Each record class reads its part
 * from that object in its own Load and writes it back in its own Save. Load must finish before
 * Save, because the record properties that Save calls stay null until Load's stage assigns them.
 * Save waits for every record, stamps the data version, writes the bytes to the local file, and
 * then passes the same bytes to the cloud helper. The serialized tables and starting data feed the
 * record loaders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Google.Protobuf;
using NetworkMessages;
using UniRx;
using UnityEngine;
using PlayerSaveGame = MIVENOR.MPP.PlayerSaveGame;

namespace PuzzleMMOServer
{
    /// <summary>
    /// The server's tables and the player's records, loaded from and saved to one protobuf file in
    /// Application.persistentDataPath.
    /// </summary>
    [CreateAssetMenu(menuName = "Server/Database/Database")]
    public class Database : ScriptableObject
    {
        /// <summary>
        /// Used both as the cloud file name and as the local file name under persistentDataPath.
        /// </summary>
        public const string SaveFileName = "mpp_save_game.pbdat";

        [SerializeField]
        private ShopItemList shopItemList;

        [SerializeField]
        private RecipeTable recipeTable;

        [SerializeField]
        private CollectiblePoolTable collectiblePoolTable;

        /// <summary>
        /// Passed to PlayerTable.Load as the starting record; once the asset is saved, Unity uses
        /// the inspector value instead of this initializer.
        /// </summary>
        [SerializeField]
        private PlayerData startingPlayerData = new PlayerData { Level = 1, FirstLogin = -1 };

        /// <summary>
        /// Only its Guid reaches PetInventory.Load.
        /// </summary>
        [SerializeField]
        private PlayerObject startingPet;

        [SerializeField]
        private PetData defaultPetData;

        /// <summary>
        /// ItemInventory.Load copies these into new entries when the saved inventory is empty, so
        /// this list is never handed out itself.
        /// </summary>
        [SerializeField]
        private List<ItemInventoryEntry> startingInventory = new List<ItemInventoryEntry>();

        /// <summary>
        /// The save as read at the last load; each record writes its part back on Save.
        /// </summary>
        public static PlayerSaveGame PlayerSaveGame { get; private set; } = new PlayerSaveGame();

        public ShopItemList ShopItemList => shopItemList;
        public RecipeTable RecipeTable => recipeTable;
        public CollectiblePoolTable CollectiblePoolTable => collectiblePoolTable;

        /// <summary>
        /// These stay null until Load's WhenAll stage assigns them, so calling Save before Load
        /// completes dereferences null.
        /// </summary>
        public PlayerTable PlayerTable { get; private set; }
        public PetInventory PetInventory { get; private set; }
        public ItemInventory ItemInventory { get; private set; }
        public AchievementProgress AchievementProgress { get; private set; }
        public FtueProgress FtueProgress { get; private set; }
        public SpawnedChest SpawnedChest { get; private set; }
        public SpawnProgress SpawnProgress { get; private set; }
        public RedeemedFreeItems RedeemedFreeItems { get; private set; }
        public CollectibleState CollectibleState { get; private set; }

        private static string SaveFilePath => Path.Combine(Application.persistentDataPath, SaveFileName);

        /// <summary>
        /// Converts an old per-key save first, then reads the save (the cloud copy, else the local
        /// file, else a new one) and loads every record from it.
        /// </summary>
        public IObservable<Unit> Load()
        {
            // Both calls run on every Load, before the cloud read is started.
            ProtobufDataConverter.CheckAndConvert();
            ObsoleteFileDeleter.Cleanup();

            return CloudSaveHelper.LoadGameFile(SaveFileName).ContinueWith(file =>
            {
                // The local file is read only when the cloud helper yields null; no timestamps are
                // compared, so a cloud copy always wins.
                if (file == null && File.Exists(SaveFilePath))
                {
                    file = File.ReadAllBytes(SaveFilePath);
                }

                // Replaces the shared save before any record loads, so every loader below reads
                // the freshly parsed data; an exception from ParseFrom inside this selector errors
                // the returned observable.
                PlayerSaveGame = file == null ? new PlayerSaveGame() : PlayerSaveGame.Parser.ParseFrom(file);

                // Boot's systems supply the full catalogs (players, traits, achievements, ftues)
                // that the record loaders reconcile the save against.
                var boot = Singleton<Boot>.Instance;
                // All nine loads are subscribed together; each Select stores its result in the
                // matching property, and the combined observable emits once every one of them has
                // emitted.
                return Observable.WhenAll(
                    PlayerTable.Load(startingPlayerData).Select(table => { PlayerTable = table; return Unit.Default; }),
                    PetInventory.Load(startingPet.Guid, defaultPetData, boot.PlayerSystem.PlayersInGame, boot.TraitSystem.AllTraits)
                        .Select(inventory => { PetInventory = inventory; return Unit.Default; }),
                    ItemInventory.Load(startingInventory).Select(inventory => { ItemInventory = inventory; return Unit.Default; }),
                    AchievementProgress.Load(boot.AchievementSystem.AllAchievements)
                        .Select(progress => { AchievementProgress = progress; return Unit.Default; }),
                    FtueProgress.Load(boot.FtueSystem.AllFtues, boot.FtueSystem.AllFtueBoardTriggers)
                        .Select(progress => { FtueProgress = progress; return Unit.Default; }),
                    SpawnedChest.Load().Select(chests => { SpawnedChest = chests; return Unit.Default; }),
                    SpawnProgress.Load().Select(progress => { SpawnProgress = progress; return Unit.Default; }),
                    RedeemedFreeItems.Load().Select(items => { RedeemedFreeItems = items; return Unit.Default; }),
                    CollectibleState.Load().Select(state => { CollectibleState = state; return Unit.Default; }));
            });
        }

        /// <summary>
        /// Writes every record into the save and the save to disk (and to the cloud copy).
        /// </summary>
        public IObservable<Unit> Save()
        {
            // Each record's Save writes its converted part into the shared PlayerSaveGame, and
            // serialization waits for all nine, so the byte array holds every record.
            return Observable.WhenAll(
                PlayerTable.Save(),
                PetInventory.Save(),
                ItemInventory.Save(),
                AchievementProgress.Save(),
                FtueProgress.Save(),
                SpawnedChest.Save(),
                SpawnProgress.Save(),
                RedeemedFreeItems.Save(),
                CollectibleState.Save()).ContinueWith(_ =>
            {
                // The current data version is stamped just before serializing, on every save.
                PlayerSaveGame.VersionCode = MppProtobufExtensions.DATA_VERSION;
                var data = PlayerSaveGame.ToByteArray();
                // The local write comes before the cloud upload; if it throws, the observable
                // errors and the cloud save is never started.
                File.WriteAllBytes(SaveFilePath, data);
                return CloudSaveHelper.SaveGameFile(SaveFileName, data);
            });
        }
    }
}
