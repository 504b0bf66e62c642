/*
 * Migrates legacy save files, one per key, into a single protobuf save, once. It skips when the
 * protobuf file already exists or no legacy file is found. Otherwise it loads each legacy store,
 * converts it into a field of one PlayerSaveGame, writes that save, and deletes the legacy files.
 * A dry run does all the loading and conversion but writes and deletes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Google.Protobuf;

using MIVENOR.MPP;

using NetworkMessages;

using PuzzleMMOServer;

using UnityEngine;
using UnityEngine.EventSystems;

public class ProtobufDataConverter
{
    public static void CheckAndConvert(bool dryRun = false)
    {
        // The presence of this file is the marker that migration has already finished.
        string protobufSaveFilePath = Path.Combine(Application.persistentDataPath, "mpp_save_game.pbdat");
        if (File.Exists(protobufSaveFilePath))
        {
            Debug.Log("Save data already converted to protobuf");
            return;
        }

        List<string> savedataKeyList = new List<string> { 
            "CollectibleStateDB", 
            "ItemInventoryDB", 
            "AchievementProgression",
            "SpawnedChest",
            "RedeemedFreeItems",
            "SpawnDatabase",
            "PlayerDB",
            "FtueProgression",
            "PetInventoryDB"
        };

        // Conversion goes ahead if at least one of the nine legacy files exists, and all nine
        // loads below then run.
        if (!savedataKeyList.Any(saveKey => File.Exists(Path.Combine(Application.persistentDataPath, saveKey + DataSerializationHelper.extension))))
        {
            Debug.Log("Nothing to convert");
            return;
        }

        PlayerSaveGame playerSaveGame = new PlayerSaveGame
        {
            VersionCode = MppProtobufExtensions.DATA_VERSION
        };

        CollectibleState collectibleState = DataSerializationHelper.Load<CollectibleState>("CollectibleStateDB");
        playerSaveGame.CollectiblesInfo = collectibleState.Convert();

        ItemInventory itemInventory = DataSerializationHelper.Load<ItemInventory>("ItemInventoryDB");
        playerSaveGame.ItemInventory = itemInventory.Convert();

        AchievementProgress achivProg = DataSerializationHelper.Load<AchievementProgress>("AchievementProgression");
        playerSaveGame.AchievementProgressInfo = achivProg.Convert();

        SpawnedChest spawnedChest = DataSerializationHelper.Load<SpawnedChest>("SpawnedChest");
        playerSaveGame.SpawnedChestInfo = spawnedChest.Convert();

        RedeemedFreeItems redeemedFreeItems = DataSerializationHelper.Load<RedeemedFreeItems>("RedeemedFreeItems");
        playerSaveGame.RedeemedFreeItemsInfo = redeemedFreeItems.Convert();

        SpawnDictionary spawnDictionary = DataSerializationHelper.Load<SpawnDictionary>("SpawnDatabase");
        // The spawn dictionary is wrapped in a SpawnProgress so that type's Convert produces the
        // spawn section.
        playerSaveGame.SpawnPointInfo = new SpawnProgress { SpawnDictionary = spawnDictionary }.Convert();

        PlayerTable playerTable = DataSerializationHelper.Load<PlayerTable>("PlayerDB");
        playerSaveGame.WorldInfo = playerTable.Convert();

        FtueProgress ftueProgress = DataSerializationHelper.Load<FtueProgress>("FtueProgression");
        playerSaveGame.FtueProgressInfo = ftueProgress.Convert();

        PetInventory petInventory = DataSerializationHelper.Load<PetInventory>("PetInventoryDB");
        playerSaveGame.PetInventory = petInventory.Convert();

        if (!dryRun)
        {
            string tempSaveFilePath = protobufSaveFilePath + ".tmp";
           
            // File.Create truncates any leftover temporary file, so no stale bytes remain. The
            // early return above guarantees the final file does not exist yet.
            using (var outputStream = File.Create(tempSaveFilePath))
            {
                playerSaveGame.WriteTo(outputStream);
            }
            // Writing under a temporary name and then moving it means the final path appears only
            // after a complete write. An interrupted write is therefore not taken as a finished
            // migration on the next run.
            File.Move(tempSaveFilePath, protobufSaveFilePath);

            // The legacy files are deleted only after the move, so a failure before then leaves
            // them for another attempt. File.Delete does not throw for a key whose file never
            // existed.
            savedataKeyList.ForEach(saveKey => File.Delete(Path.Combine(Application.persistentDataPath, saveKey + DataSerializationHelper.extension)));
        }
    }
}
