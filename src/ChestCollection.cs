/*
 * Keeps the player's chests in one shared asset: it loads them from the game server, saves them
 * back, places pooled chest objects on the navmesh for each zone, and keeps enemy-guarded chests
 * apart until they are unlocked. Regular chests live in chests and, once placed, also in
 * spawnedChests under their chest id. Enemy chests live only in enemyChests under the player id,
 * so saving and Remove skip them. Each placement goes through ChestSpawn.SetChest, which calls Add
 * on its collection; Add raises OnChestAdded and removes the oldest chest once the count passes
 * maxSpawnedChest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using NetworkMessages;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Chest/Chest Collection")]
public class ChestCollection : SerializedScriptableObject
{
    [NotNull] [SerializeField] private ItemCollection itemCollection;

    /// <summary>
    /// All regular chests, placed or not. Order matters because Add removes from index 0, the
    /// oldest entry.
    /// </summary>
    [ShowInInspector] private readonly ReactiveCollection<Chest> chests = new ReactiveCollection<Chest>();

    /// <summary>
    /// Maps a chest id to the pooled object that shows it. A chest with no entry is known but not
    /// placed in the scene.
    /// </summary>
    private readonly Dictionary<string, ChestSpawn> spawnedChests = new Dictionary<string, ChestSpawn>();

    /// <summary>
    /// Locked chests keyed by the enemy player's id, so each enemy has at most one;
    /// UnlockEnemyChest moves them into chests.
    /// </summary>
    private readonly Dictionary<string, Chest> enemyChests = new Dictionary<string, Chest>();

    /// <summary>
    /// Cap checked in Add: with 5, a sixth listed chest removes chests[0].
    /// </summary>
    [SerializeField] private int maxSpawnedChest = 5;
    [SerializeField] private Transform chestPrefab;

    public ChestEvent OnChestAdded { get; } = new ChestEvent();
    public ChestEvent OnChestRemoved { get; } = new ChestEvent();

    /// <summary>
    /// Search radius for NavMesh.SamplePosition. If no navmesh point lies within it, the requested
    /// position is used unchanged.
    /// </summary>
    private const float NavMeshDepth = 500f;

    /// <summary>
    /// Sends every regular chest to the server. Subscribe only starts the request and its reply is
    /// ignored. Enemy chests are never saved.
    /// </summary>
    public void SaveDatabase()
    {
        var chestData = new List<ChestData>();
        foreach (var chest in chests)
        {
            // A placed chest saves its object's current position; Unity's object test is false for
            // a missing or destroyed spawn, so an unplaced chest keeps its stored SpawnPosition.
            var chestData0 = new ChestData
            {
                ChestId = chest.ChestId,
                RewardId = chest.RewardId,
                Position = chest.ChestSpawn
                    ? chest.ChestSpawn.transform.position
                    : chest.SpawnPosition,
                ZoneId = chest.ZoneId,
                Level = chest.Level
            };
            chestData.Add(chestData0);
        }

        Networking.GameServer.GetPlayerService().RequestChestSave(chestData).Subscribe();
    }

    /// <summary>
    /// Replaces chests with the server's list when the reply arrives, then emits one Unit. Loaded
    /// chests have no ChestSpawn until SpawnChests places them.
    /// </summary>
    public IObservable<Unit> LoadDatabase()
    {
        return Networking.GameServer.GetPlayerService().RequestChests()
            .ContinueWith(message =>
            {
                var response = (ChestsResponse) message.Payload;
                // Clearing the collection directly raises no OnChestRemoved, despawns nothing and
                // leaves spawnedChests as it is.
                chests.Clear();
                foreach (var chestData in response.ChestData)
                {
                    chests.Add(new Chest
                    {
                        ChestId = chestData.ChestId,
                        RewardId = chestData.RewardId,
                        Level = chestData.Level,
                        ZoneId = chestData.ZoneId,
                        SpawnPosition = chestData.Position
                    });
                }

                return Observable.ReturnUnit();
            });
    }

    /// <summary>
    /// Places only the chests of this zone that have no object yet, so a second call for the same
    /// zone spawns nothing new.
    /// </summary>
    public void SpawnChests(string zoneId)
    {
        foreach (var chest in chests)
        {
            if (spawnedChests.ContainsKey(chest.ChestId)) continue;
            if (chest.ZoneId != zoneId) continue;

            var hit = new NavMeshHit();
            // The snapped point is written back to the chest, so later saves and respawns use it.
            NavMesh.SamplePosition(chest.SpawnPosition, out hit, NavMeshDepth, NavMesh.AllAreas);
            if (hit.hit)
            {
                chest.SpawnPosition = hit.position;
            }

            var chestSpawnTransform = PoolManager.SpawnInPool(chestPrefab, chest.SpawnPosition, Quaternion.identity);
            var chestSpawn = chestSpawnTransform.GetComponent<ChestSpawn>();
            // SetChest binds the chest and calls Add, which raises OnChestAdded and may remove the
            // oldest chest.
            chestSpawn.SetChest(chest);

            spawnedChests.Add(chest.ChestId, chestSpawn);
        }
    }

    /// <summary>
    /// Returns this zone's placed chests to the pool but keeps their data, so SpawnChests can place
    /// them again. No removal event is raised. Enemy chests from every zone are despawned and
    /// dropped.
    /// </summary>
    public void DespawnChests(string zoneId)
    {
        for (var i = 0; i < chests.Count; i++)
        {
            if (chests[i].ZoneId != zoneId) continue;

            // Precondition: every chest of the zone must be in spawnedChests, or the indexer
            // throws KeyNotFoundException.
            PoolManager.Despawn(spawnedChests[chests[i].ChestId].transform);
            spawnedChests.Remove(chests[i].ChestId);
        }

        foreach (var enemyChest in enemyChests)
        {
            PoolManager.Despawn(enemyChest.Value.ChestSpawn.transform);
        }

        enemyChests.Clear();
    }

    /// <summary>
    /// Creates a regular chest with a new GUID id at the navmesh-snapped position. A null reward
    /// returns before anything spawns and skips the callback.
    /// </summary>
    public void SpawnChest(string zoneId, Vector3 position, RewardObject rewardObject,PlayerObject playerObject, int level, bool isNormalChest,
        Action callback = null)
    {
        if (rewardObject == null)
        {
            return;
        }

        var hit = new NavMeshHit();
        NavMesh.SamplePosition(position, out hit, NavMeshDepth, NavMesh.AllAreas);
        if (hit.hit)
        {
            position = hit.position;
        }

        var chestSpawnTransform = PoolManager.SpawnInPool(chestPrefab, position, Quaternion.identity);
        var chestSpawn = chestSpawnTransform.GetComponent<ChestSpawn>();

        var data = new Chest
        {
            ChestId = Guid.NewGuid().ToString(),
            RewardId = rewardObject.Id,
            Level = level,
            ZoneId = zoneId,
            SpawnPosition = position,
            IsNormal = isNormalChest
        };

        // The chest is listed before SetChest, so Add counts it. With 5 chests already, this one
        // makes 6 and chests[0] is removed.
        chests.Add(data);
        spawnedChests.Add(data.ChestId, chestSpawn);
        chestSpawn.SetChest(data);

        callback?.Invoke();
    }

    /// <summary>
    /// Creates a locked chest, marked by PlayerObject, for one enemy player. A repeat call for the
    /// same player id returns without spawning or calling back.
    /// </summary>
    public void SpawnEnemyChest(string zoneId, Vector3 position, PlayerEntity playerEntity, RewardObject rewardObject, Action callback = null)
    {
        if(enemyChests.ContainsKey(playerEntity.PlayerId)) return;
        
        var hit = new NavMeshHit();
        NavMesh.SamplePosition(position, out hit, NavMeshDepth, NavMesh.AllAreas);
        if (hit.hit)
        {
            position = hit.position;
        }

        var chestSpawnTransform = PoolManager.SpawnInPool(chestPrefab, position, Quaternion.identity);
        var chestSpawn = chestSpawnTransform.GetComponent<ChestSpawn>();

        var data = new Chest
        {
            ChestId = Guid.NewGuid().ToString(),
            RewardId = rewardObject.Id,
            Level = playerEntity.Level,
            SpawnPosition = position,
            ZoneId = zoneId,
            PlayerObject = playerEntity.PlayerObject
        };

        // SetChest still raises OnChestAdded, so a locked icon appears even though the chest is in
        // neither chests nor spawnedChests.
        chestSpawn.SetChest(data);
        enemyChests.Add(playerEntity.PlayerId, data);

        callback?.Invoke();
    }

    /// <summary>
    /// Clearing PlayerObject unlocks the chest, and it joins chests and spawnedChests. Calling
    /// SetChest again re-raises OnChestAdded so icons rebind it as collectable. An unknown id does
    /// nothing and skips the callback.
    /// </summary>
    public void UnlockEnemyChest(string enemyId, Action callback = null)
    {
        if (enemyChests.TryGetValue(enemyId, out var chest))
        {
            chest.PlayerObject = null;
            chests.Add(chest);
            spawnedChests.Add(chest.ChestId, chest.ChestSpawn);
            chest.ChestSpawn.SetChest(chest);
            enemyChests.Remove(enemyId);

            callback?.Invoke();
        }
    }

    /// <summary>
    /// Spends one key and grants the reward at the chest's level, then removes the chest. If the
    /// reward id resolves to nothing, the chest is still removed but no key is spent.
    /// </summary>
    public void Claim(Chest chest, Action callback = null)
    {
        var rewardObject = RewardSystem.GetRewardObject(chest.RewardId);
        if (rewardObject != null)
        {
            itemCollection.Consume(itemCollection.FindItem(Boot.Instance.ItemSystem.KeyId), 1);
            Boot.Instance.AwardSystem.Award(rewardObject.RewardData, chest.Level);
        }

        Remove(chest);

        callback?.Invoke();
    }

    /// <summary>
    /// Does not insert the chest; callers list it themselves. Only one chest is removed per call,
    /// even if the count is over the cap by more.
    /// </summary>
    public void Add(Chest chest)
    {
        OnChestAdded.Invoke(chest);

        if (chests.Count > maxSpawnedChest)
        {
            Remove(chests[0]);
        }
    }

    /// <summary>
    /// Only acts on listed chests, so an enemy chest passed here is ignored. The object is
    /// despawned before OnChestRemoved fires.
    /// </summary>
    public void Remove(Chest chest)
    {
        if (chests.Remove(chest))
        {
            if (spawnedChests.ContainsKey(chest.ChestId))
            {
                PoolManager.Despawn(spawnedChests[chest.ChestId].transform);
            }

            spawnedChests.Remove(chest.ChestId);
            OnChestRemoved.Invoke(chest);
        }
    }

    /// <summary>
    /// Regular chests get a removal event; enemy chests are despawned without one. All three stores
    /// are then emptied.
    /// </summary>
    public void Clear()
    {
        for (var i = 0; i < chests.Count; i++)
        {
            OnChestRemoved.Invoke(chests[i]);
            if (spawnedChests.TryGetValue(chests[i].ChestId, out var chestSpawn))
            {
                PoolManager.Despawn(chestSpawn.transform);
            }
        }
        
        foreach (var enemyChest in enemyChests)
        {
            PoolManager.Despawn(enemyChest.Value.ChestSpawn.transform);
        }

        chests.Clear();
        spawnedChests.Clear();
        enemyChests.Clear();
    }

    /// <summary>
    /// Searches both enemy and regular chests, so a reward held by a locked chest also counts.
    /// </summary>
    public bool HasChestWithRewardId(string rewardId)
    {
        return enemyChests.Any(enemyChest => enemyChest.Value.RewardId == rewardId) || 
               chests.Any(chest => chest.RewardId == rewardId);
    }
}

public class ChestEvent : UnityEvent<Chest>
{
}
