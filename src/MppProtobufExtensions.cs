/*
 * Maps each player-state message between its protobuf form and the server-side record, with one
 * Convert overload per direction and per message type. Reading from protobuf unwraps each UnityRef
 * to its Value, casts unsigned counters to int, and turns Timestamps either into DateTime or into
 * long file times through ToFileTimeUtc. Writing reverses this: ints are cast to uint, file times
 * are rebuilt with DateTime.FromFileTimeUtc before they become Timestamps, and each reference is
 * wrapped in a UnityRef with a fixed Type string. The read side only looks at Value, so Type is
 * written but never read back here. Positions pass through the two V3 helpers.
 */
using System.Collections.Generic;
using System.Linq;
using MIVENOR.Common;
using MIVENOR.MPP;
using Google.Protobuf.WellKnownTypes;
using UnityEngine;
using Timestamp = Google.Protobuf.WellKnownTypes.Timestamp;

/// <summary>
/// Two-way converters between the MIVENOR.MPP protobuf messages and the PuzzleMMOServer records.
/// In the protobuf-to-record direction, a null source gives an empty record. In the other
/// direction, a new packet is always returned and is left empty when the source is null.
/// </summary>
public static class MppProtobufExtensions
{
    public const uint DATA_VERSION = 1;
    
    /// <summary>
    /// Copies the three float components one to one, so ToVector3 below gives back the same vector.
    /// </summary>
    public static V3 ToProtobufV3(this Vector3 vector)
    {
        return new V3()
        {
            X = vector.x,
            Y = vector.y,
            Z = vector.z,
        };
    }
    
    public static Vector3 ToVector3(this V3 vector)
    {
        return new Vector3(vector.X, vector.Y, vector.Z);
    }

    /// <summary>
    /// NextRefreshTime stays a DateTime here, while most other records hold times as file-time
    /// longs. Timestamp.ToDateTime yields a UTC value.
    /// </summary>
    public static PuzzleMMOServer.CollectibleState Convert(this PlayerCollectiblesInfo from)
    {
        if (from == null)
            return new PuzzleMMOServer.CollectibleState();
        
        return new PuzzleMMOServer.CollectibleState()
        {
            NextRefreshTime = from.RefreshTime.ToDateTime(),
            CurrentCollectible = from.ActiveCollectibleList.Select((uref) => uref.Value).ToList(),
        };
    }

    /// <summary>
    /// Quantity is an unsigned protobuf field cast to int. Only the Value of ItemRef is kept, as
    /// the item id.
    /// </summary>
    public static PuzzleMMOServer.ItemInventory Convert(this PlayerItemInventory from)
    {
        if (from == null)
            return new PuzzleMMOServer.ItemInventory();
        
        return new PuzzleMMOServer.ItemInventory()
        {
            Inventory = from.ItemList.Select((entry) => new NetworkMessages.ItemInventoryEntry
            {
                Qty = (int)entry.Quantity,
                ItemId = entry.ItemRef.Value
            }).ToList()
        };
    }

    /// <summary>
    /// Each time is stored as a file time, a count of 100-nanosecond ticks in UTC, through
    /// ToFileTimeUtc, and the write side below turns it back with FromFileTimeUtc. Status is cast
    /// by number, so the two status enums must keep matching values.
    /// </summary>
    public static PuzzleMMOServer.AchievementProgress Convert(this PlayerAchievementProgressInfo from)
    {
        if (from == null)
            return new PuzzleMMOServer.AchievementProgress();
        
        return new PuzzleMMOServer.AchievementProgress()
        {
            AchievementProgressionData = from.AchievementDataList.Select(
                entry => new NetworkMessages.AchievementData
                {
                    AchievementId = entry.AchievementRef.Value,
                    StartTime = entry.StartTime.ToDateTime().ToFileTimeUtc(),
                    LastUpdateTime = entry.LastUpdateTime.ToDateTime().ToFileTimeUtc(),
                    ExpiryTime = entry.ExpiryTime.ToDateTime().ToFileTimeUtc(),
                    Progress = (int)entry.Progress,
                    Level = (int)entry.Level,
                    LastClaimedLevel = (int)entry.LastClaimedLevel,
                    Status = (NetworkMessages.AchievementStatusEnum)entry.Status,
                }).ToList(),
        };
    }

    /// <summary>
    /// ChestId and ZoneName are copied straight across, and the RewardId reference keeps only its
    /// Value. The write side wraps that Value again as a "RewardObject" reference.
    /// </summary>
    public static PuzzleMMOServer.SpawnedChest Convert(this PlayerSpawnedChestInfo from)
    {
        if (from == null)
            return new PuzzleMMOServer.SpawnedChest();
        
        return new PuzzleMMOServer.SpawnedChest()
        {
            SpawnedChestData = from.ChestDataList.Select(entry => new NetworkMessages.ChestData()
            {
                ChestId = entry.ChestId,
                RewardId = entry.RewardId.Value,
                ZoneId = entry.ZoneName,
                Position = entry.Position.ToVector3(),
                Level = (int)entry.Level,
            }).ToList()
        };
    }

    /// <summary>
    /// Fills only PlayerData. Level and Xp are cast from unsigned fields, and the login and logout
    /// times become file-time longs.
    /// </summary>
    public static PuzzleMMOServer.PlayerTable Convert(this PlayerWorldInfo from)
    {
        if (from == null)
            return new PuzzleMMOServer.PlayerTable();

        return new PuzzleMMOServer.PlayerTable()
        {
            PlayerData = new NetworkMessages.PlayerData()
            {
                Level = (int)from.Level,
                Xp = (int)from.Xp,
                Position = from.Position.ToVector3(),
                LastLogin = from.LastLogin.ToDateTime().ToFileTimeUtc(),
                LastLogout = from.LastLogout.ToDateTime().ToFileTimeUtc(),
                CurrentZoneName = from.CurrentZoneName,
            }
        };
    }

    /// <summary>
    /// Status 0 stays 0 and every other value becomes 1, so a status of 2, for example, is read as
    /// 1. The four trigger collections are copied into new lists.
    /// </summary>
    public static PuzzleMMOServer.FtueProgress Convert(this PlayerFtueProgressInfo from)
    {
        if (from == null)
            return new PuzzleMMOServer.FtueProgress();
        
        return new PuzzleMMOServer.FtueProgress()
        {
            FtueProgressionData = from.FtueProgressionData.Select(entry => new NetworkMessages.FtueData()
            {
                FtueId = entry.FtueId.Value,
                Status = (NetworkMessages.FtueStatusEnum)((int)entry.Status == 0 ? 0 : 1),
            }).ToList(),
            DisabledTriggers = from.DisabledTriggers.ToList(),
            BoardTriggers = from.BoardTriggers.ToList(),
            TriggeredAbilities = from.TriggeredAbilities.ToList(),
            TriggeredMatchEffects = from.TriggeredMatchEffects.ToList()
        };
    }

    /// <summary>
    /// ToDictionary keys the map by item id, so two entries with the same id make it throw an
    /// ArgumentException instead of returning a record.
    /// </summary>
    public static PuzzleMMOServer.RedeemedFreeItems Convert(this PlayerRedeemedFreeItemsInfo from)
    {
        if (from == null)
            return new PuzzleMMOServer.RedeemedFreeItems();

        return new PuzzleMMOServer.RedeemedFreeItems()
        {
            RedeemedFreeItemsEntries = from.RedeemedFreeItemsList.ToList().ToDictionary(
                keySelector: entry => entry.ItemRef.Value,
                elementSelector: entry => entry.RedemptionTime.ToDateTime())
        };
    }

    /// <summary>
    /// Rebuilds the nested zone-to-spawn-point map from the flat entry list and creates each zone's
    /// inner map the first time that zone name appears.
    /// </summary>
    public static PuzzleMMOServer.SpawnProgress Convert(this PlayerSpawnPointInfo from)
    {
        if(from == null)
            return new PuzzleMMOServer.SpawnProgress();

        NetworkMessages.SpawnDictionary dictionary = new NetworkMessages.SpawnDictionary();
        foreach (var entry in from.ZoneSpawnEntries)
        {
            NetworkMessages.ZoneDictionary zoneData;
            // For example, entries for zone A point 1, zone B point 4 and zone A point 2 give two
            // zones: A holds points 1 and 2, and B holds point 4.
            if (!dictionary.TryGetValue(entry.ZoneName, out zoneData))
            {
                zoneData = new NetworkMessages.ZoneDictionary();
                dictionary.Add(entry.ZoneName, zoneData);
            }

            // Pet is read back as Pet and every other state as Enemy, as the write side maps them.
            var state = entry.State == ZoneSpawnPointData.Types.SpawnPointState.Pet
                ? SpawnPoint.SpawnPointState.Pet
                : SpawnPoint.SpawnPointState.Enemy;

            zoneData.Add(entry.SpawnPointId, new NetworkMessages.SpawnPointData
            {
                NextSpawnTime = entry.NextSpawnTime.ToDateTime().ToFileTimeUtc(),
                DefeatCount = (int)entry.DefeatCount,
                spawnState = state
            });
        }

        return new PuzzleMMOServer.SpawnProgress()
        {
            SpawnDictionary = dictionary
        };
    }

    /// <summary>
    /// Keys the map by PetId, so a repeated PetId makes ToDictionary throw. BaseTraits and Traits
    /// are converted the same way into separate lists.
    /// </summary>
    public static PuzzleMMOServer.PetInventory Convert(this PlayerPetInventory from)
    {
        if (from == null)
            return new PuzzleMMOServer.PetInventory();
        
        return new PuzzleMMOServer.PetInventory()
        {
            PetDictionary = from.PetDataList.ToDictionary(
                keySelector: entry => entry.PetId, 
                elementSelector: entry => new NetworkMessages.PetData()
                {
                    PetId = entry.PetId,
                    PlayerObjectId = entry.PlayerObjectRef.Value,
                    BaseTraits = entry.BaseTraits.Select(trait => new NetworkMessages.TraitData()
                    {
                        TraitId = trait.TraitRef.Value,
                        TraitRating = (int)trait.TraitRating,
                    }).ToList(), 
                    Traits = entry.Traits.Select(trait => new NetworkMessages.TraitData()
                    {
                        TraitId = trait.TraitRef.Value,
                        TraitRating = (int)trait.TraitRating,
                    }).ToList(),
                    Level = (int)entry.Level,
                    ProgressionPoints = (int)entry.ProgressionPoints,
                    IsEquipped = entry.IsEquipped,
                    TimesRerolled = (int)entry.TimesRerolled,
                    IsFollowing = entry.IsFollowing,
                })
        };
    }
    
    /// <summary>
    /// Returns an empty packet for a null record. Otherwise it appends one ChestData per record
    /// entry in list order, with RewardId wrapped as a "RewardObject" reference and Level cast to
    /// uint.
    /// </summary>
    public static PlayerSpawnedChestInfo Convert(this PuzzleMMOServer.SpawnedChest from)
    {
        var dataPacket = new PlayerSpawnedChestInfo();

        if (from != null)
        {
            // Select is deferred, so each ChestData is built only when AddRange enumerates the
            // sequence once.
            var chestDataList = from.SpawnedChestData.Select(entry => new MIVENOR.MPP.ChestData()
            {
                ChestId = entry.ChestId,
                RewardId = new UnityRef {Type = "RewardObject", Value = entry.RewardId},
                ZoneName = entry.ZoneId,
                Level = (uint)entry.Level,
                Position = entry.Position.ToProtobufV3()
            });
                
            dataPacket.ChestDataList.AddRange(chestDataList);
        }

        return dataPacket;
    }
    
    /// <summary>
    /// The refresh time goes through TimeExtensions.ToTimestamp, and each collectible id is wrapped
    /// with Type "ItemInventoryEntry".
    /// </summary>
    public static PlayerCollectiblesInfo Convert(this PuzzleMMOServer.CollectibleState from)
    {
        var dataPacket = new PlayerCollectiblesInfo();

        if (from != null)
        {
            dataPacket.RefreshTime = TimeExtensions.ToTimestamp(from.NextRefreshTime);
            var collectibles = from.CurrentCollectible.Select(collectibleId =>
                new UnityRef
                {
                    Type = "ItemInventoryEntry", 
                    Value = collectibleId
                }
            );
                
            dataPacket.ActiveCollectibleList.AddRange(collectibles);
        }

        return dataPacket;
    }

    /// <summary>
    /// Each entry becomes an ItemInventoryEntry whose reference has Type "ItemScriptableObject" and
    /// whose quantity is cast to uint.
    /// </summary>
    public static PlayerItemInventory Convert(this PuzzleMMOServer.ItemInventory from)
    {
        var dataPacket = new PlayerItemInventory();

        if (from != null)
        {
            var itemInventory = from.Inventory.Select(entry => new ItemInventoryEntry
                {
                    ItemRef = new UnityRef
                    {
                        Type = "ItemScriptableObject",
                        Value = entry.ItemId
                    },
                    Quantity = (uint)entry.Qty
                })
                .ToList();
            
            dataPacket.ItemList.AddRange(itemInventory);
        }

        return dataPacket;
    }
        
    /// <summary>
    /// Dictionary keys become item references and values become Timestamps. Timestamp.FromDateTime
    /// accepts only DateTime values of UTC kind and throws otherwise; values read through the
    /// matching Convert above are already of UTC kind.
    /// </summary>
    public static PlayerRedeemedFreeItemsInfo Convert(this PuzzleMMOServer.RedeemedFreeItems from)
    {
        var dataPacket = new PlayerRedeemedFreeItemsInfo();

        if (from != null)
        {
            var redeemedFreeItems = from.RedeemedFreeItemsEntries.Select(entry => new RedeemedFreeItem
            {
                ItemRef = new UnityRef
                {
                    Type = "ItemScriptableObject",
                    Value = entry.Key
                },
                RedemptionTime = Timestamp.FromDateTime(entry.Value)
            });
            
            dataPacket.RedeemedFreeItemsList.AddRange(redeemedFreeItems);
        }

        return dataPacket;
    }
    
    /// <summary>
    /// Each file-time long is turned back into a UTC DateTime with FromFileTimeUtc before
    /// Timestamp.FromDateTime, which needs that UTC kind. Progress, Level and LastClaimedLevel are
    /// cast to uint, and Status is cast by number.
    /// </summary>
    public static PlayerAchievementProgressInfo Convert(this PuzzleMMOServer.AchievementProgress from)
    {
        var dataPacket = new PlayerAchievementProgressInfo();

        if (from != null)
        {
            var achievementList = from.AchievementProgressionData.Select(entry => new AchievementData
            {
                AchievementRef = new UnityRef
                {
                    Type = "AchievementScriptableObject",
                    Value = entry.AchievementId
                },
                StartTime = Timestamp.FromDateTime(System.DateTime.FromFileTimeUtc(entry.StartTime)),
                LastUpdateTime = Timestamp.FromDateTime(System.DateTime.FromFileTimeUtc(entry.LastUpdateTime)),
                ExpiryTime = Timestamp.FromDateTime(System.DateTime.FromFileTimeUtc(entry.ExpiryTime)),
                Progress = (uint)entry.Progress,
                Level = (uint)entry.Level,
                LastClaimedLevel = (uint)entry.LastClaimedLevel,
                Status = (AchievementData.Types.AchievementStatus)entry.Status,
            })
            .ToList();
            
            dataPacket.AchievementDataList.AddRange(achievementList);
        }

        return dataPacket;
    }

    /// <summary>
    /// Flattens the zone map back into one entry per spawn point and tags each entry with its zone
    /// name. Entries follow the map's enumeration order.
    /// </summary>
    public static PlayerSpawnPointInfo Convert(this PuzzleMMOServer.SpawnProgress from)
    {
        // Uses ?. so that a null record reaches the null check below instead of throwing here.
        var spawnDictionary = from?.SpawnDictionary;
        var dataPacket = new PlayerSpawnPointInfo();

        if (from != null)
        {
            foreach (var zone in spawnDictionary)
            {
                foreach (var spawnPointData in zone.Value)
                {
                    bool isPetSpawn = spawnPointData.Value.spawnState == SpawnPoint.SpawnPointState.Pet;
                    // Pet is written as 1 and every other state as 0.
                    ZoneSpawnPointData.Types.SpawnPointState state = (ZoneSpawnPointData.Types.SpawnPointState)(isPetSpawn ? 1 : 0);

                    // For example, spawn point 7 in zone A with state Pet and three defeats
                    // becomes an entry with ZoneName A, SpawnPointId 7, DefeatCount 3 and State 1.
                    ZoneSpawnPointData packet = new ZoneSpawnPointData
                    {
                        ZoneName = zone.Key,
                        SpawnPointId = spawnPointData.Key,
                        DefeatCount = (uint)spawnPointData.Value.DefeatCount,
                        NextSpawnTime = TimeExtensions.ToTimestamp(System.DateTime.FromFileTimeUtc(spawnPointData.Value.NextSpawnTime)),
                        State = state,
                    };

                    dataPacket.ZoneSpawnEntries.Add(packet);
                }
            }
        }

        return dataPacket;
    }

    /// <summary>
    /// Every value comes from PlayerData. Times pass through FromFileTimeUtc and
    /// TimeExtensions.ToTimestamp, and Level and Xp are cast to uint.
    /// </summary>
    public static PlayerWorldInfo Convert(this PuzzleMMOServer.PlayerTable from)
    {
        if(from == null)
            return new PlayerWorldInfo();

        var playerData = from.PlayerData;
        return new PlayerWorldInfo()
        {
            CurrentZoneName = playerData.CurrentZoneName,
            LastLogin = TimeExtensions.ToTimestamp(System.DateTime.FromFileTimeUtc(playerData.LastLogin)),
            LastLogout = TimeExtensions.ToTimestamp(System.DateTime.FromFileTimeUtc(playerData.LastLogout)),
            Level = (uint)playerData.Level,
            Position = from.PlayerData.Position.ToProtobufV3(),
            Xp = (uint)playerData.Xp
        };
    }

    /// <summary>
    /// The four trigger lists are appended unchanged. FTUE status is mapped as on the read side: 0
    /// stays 0 and any other value becomes 1.
    /// </summary>
    public static PlayerFtueProgressInfo Convert(this PuzzleMMOServer.FtueProgress from)
    {
        var dataPacket = new PlayerFtueProgressInfo();

        if (from != null)
        {
            dataPacket.BoardTriggers.AddRange(from.BoardTriggers);
            dataPacket.TriggeredAbilities.AddRange(from.TriggeredAbilities);
            dataPacket.TriggeredMatchEffects.AddRange(from.TriggeredMatchEffects);
            dataPacket.DisabledTriggers.AddRange(from.DisabledTriggers);

            var ftueProgress = from.FtueProgressionData.Select(entry => new FtueData
            {
                FtueId = new UnityRef
                {
                    Type = "FtueScriptableObject",
                    Value = entry.FtueId
                },
                Status = (FtueData.Types.FtueStatus)(entry.Status == 0 ? 0 : 1),
            })
            .ToList();
            
            dataPacket.FtueProgressionData.AddRange(ftueProgress);
        }

        return dataPacket;
    }

    /// <summary>
    /// Builds one PetData per dictionary value, so the PetId stored inside each value is what gets
    /// written, not the dictionary key.
    /// </summary>
    public static PlayerPetInventory Convert(this PuzzleMMOServer.PetInventory from)
    {
        var dataPacket = new PlayerPetInventory();
        if (from == null)
            return dataPacket;

        var petDataList = from.PetDictionary.Values.Select(entry =>
        {
            var petData = new PetData
            {
                PetId = entry.PetId,
                PlayerObjectRef = new UnityRef
                {
                    Type = "PlayerObject",
                    Value = entry.PlayerObjectId
                },
                IsEquipped = entry.IsEquipped,
                IsFollowing = entry.IsFollowing,
                Level = (uint)entry.Level,
                ProgressionPoints = (uint)entry.ProgressionPoints,
                TimesRerolled = (uint)entry.TimesRerolled,
            };

            var petTraits = entry.Traits.Select(trait => new TraitData
            {
                TraitRef = new UnityRef
                {
                    Type = "TraitObject",
                    Value = trait.TraitId
                },
                TraitRating = (uint)trait.TraitRating
            }).ToList();
            
            petData.Traits.AddRange(petTraits);

            // Base traits are copied only when the list is present; otherwise the packet's
            // BaseTraits stays empty.
            if (entry.BaseTraits != null)
            {
                var baseTraits = entry.BaseTraits.Select(trait => new TraitData
                {
                    TraitRef = new UnityRef
                    {
                        Type = "TraitObject",
                        Value = trait.TraitId
                    },
                    TraitRating = (uint)trait.TraitRating
                }).ToList();
            
                petData.BaseTraits.AddRange(baseTraits);
            }

            return petData;
        }).ToList();

        // Pets are appended in the order that PetDictionary.Values enumerates them.
        dataPacket.PetDataList.AddRange(petDataList);
        
        return dataPacket;
    }
}
