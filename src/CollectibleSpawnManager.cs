/*
 * Loads a zone's collectibles, reconciles the locally saved list with the server's, places
 * collectibles in spawn areas, and forces a resync when the server's refresh time passes.
 * LoadCollectibles maps the zone name to an id, gathers the spawn areas under the tagged container
 * and registers them. RefreshCollectibles then loads the saved ZoneCollectibles and asks the
 * player service for the zone's list. If both lists match entry by entry, the saved collectibles
 * reappear at their stored positions; otherwise new positions are chosen. A once-per-second tick
 * updates each area's RefreshTimer, and UnloadCollectibles saves what is still spawned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Networking;
using NetworkMessages;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Maps a zone name to the numeric zone id used for saving and server requests.
/// </summary>
[Serializable]
public class CollectibleZoneLookupTable : SerializableDictionary<string, int>
{
}

// Provides access to, and manages, CollectibleSpawn components within the scene
[Serializable]
public class CollectibleSpawnManager : Singleton<CollectibleSpawnManager>
{
    [NotNull, SerializeField]
    private CollectibleZoneLookupTable zoneLookupTable = new();

    [NotNull, SerializeField]
    private CollectibleSpawnAreaRuntimeSet spawnAreaSet;

    [NotNull, SerializeField]
    private SpawnedCollectibles spawnedCollectibles;

    private const string CollectibleTag = "CollectibleManager";

    /// <summary>
    /// A collectible's AreaId is an index into this array, and saved AreaIds are looked up in it
    /// again on the next load.
    /// </summary>
    private CollectibleSpawnArea[] spawnAreas;

    private ZoneCollectibles zoneCollectibles;

    private PlayerService playerService;

    private int CurrentZone = 1;

    private CompositeDisposable compositeDisposable = new();

    /// <summary>
    /// Stops the tick from starting a second request while one is still waiting for a response.
    /// </summary>
    private bool isRefreshing = false;
    /// <summary>
    /// Null until the first server response and again after unload. While it is null, the tick
    /// neither requests data nor updates timers.
    /// </summary>
    private DateTime? nextRefreshTime;

    protected override void Awake()
    {
        base.Awake();

        // Samples the per-frame stream once per second to update the area timers and check whether
        // the refresh time has passed.
        this.UpdateAsObservable()
            .Sample(TimeSpan.FromSeconds(1))
            .Subscribe(_ =>
            {
                UpdateRefreshTimer();
            });
    }

    public IObservable<Unit> LoadCollectibles(string zoneName)
    {
        // When the name is missing from the table, TryGetValue writes 0 into CurrentZone rather
        // than keeping the previous zone.
        zoneLookupTable.TryGetValue(zoneName, out CurrentZone);

        var areaContainer = GameObject.FindGameObjectWithTag(CollectibleTag);

        if (null != areaContainer)
        {
            spawnAreas = areaContainer.GetComponentsInChildren<CollectibleSpawnArea>();
        }

        if (null != spawnAreas)
        {
            // Null entries are removed here, so later index lookups and the registered set see
            // only live areas.
            spawnAreas = spawnAreas.Where(area => null != area).ToArray();

            foreach (var spawnArea in spawnAreas)
            {
                spawnAreaSet.Add(spawnArea);
            }
        }

        // Returns right away; loading the saved data and the server request finish asynchronously
        // afterwards.
        RefreshCollectibles();

        return Observable.ReturnUnit();
    }

    public IObservable<Unit> UnloadCollectibles()
    {
        if (null != zoneCollectibles)
        {
            // Save copies the list first, so despawning and dropping the cache can happen at once.
            zoneCollectibles.Save(spawnedCollectibles.GetList()).Subscribe();
            spawnedCollectibles.Clear();
            zoneCollectibles = null;
        }

        spawnAreaSet.Clear();
        // Disposes a pending load from RefreshCollectibles, so its callback cannot request data
        // for the zone being unloaded.
        compositeDisposable.Clear();
        // Keeps the tick from forcing a resync while no zone is loaded.
        nextRefreshTime = null;

        return Observable.ReturnUnit();
    }

    public void RefreshCollectibles()
    {
        playerService = GameServer.GetPlayerService();

        // The saved list must arrive before the server request, because the sync check compares
        // the response against zoneCollectibles.
        ZoneCollectibles.Load(CurrentZone)
            .Subscribe(data =>
            {
                zoneCollectibles = data;
                RequestCollectiblesForZone(CurrentZone);
            })
            .AddTo(compositeDisposable);
    }

    [Button]
    private void RequestCollectiblesForZone(int zoneId, bool forceResync = false)
    {
        isRefreshing = true;
        playerService.RequestCollectibleDataForZone(zoneId)
            .Subscribe(message =>
            {
                var response = (CollectibleZoneDataResponse)message.Payload;

                // The server time is read as a UTC file time. Each area's timer is seeded with the
                // seconds remaining, so a refresh 90 seconds away gives a RefreshTimer of 90.
                nextRefreshTime = DateTime.FromFileTimeUtc(response.NextRefreshTime);

                if (null != spawnAreas)
                {
                    foreach (var spawnArea in spawnAreas)
                    {
                        spawnArea.RefreshTimer = (float)(nextRefreshTime.Value.Subtract(DateTime.UtcNow).TotalSeconds);
                    }
                }

                // Everything currently spawned is despawned first, so each response replaces the
                // whole set instead of adding to it.
                spawnedCollectibles.Clear();

                // forceResync discards even a matching saved list, so the timer-driven refresh
                // always places the server's collectibles in newly chosen areas and positions.
                if (IsClientDataInSync(response) && !forceResync)
                {
                    SpawnCollectibles(zoneCollectibles);
                }
                else
                {
                    // Emptied here; it is filled again only when UnloadCollectibles saves the
                    // spawned list.
                    zoneCollectibles.Clear();

                    SpawnCollectibles(response.CollectibleList
                        .Select(data => data)
                        .ToList());
                }

                isRefreshing = false;
            }, error =>
            {
                // Releases the flag so the once-per-second tick can try the request again.
                isRefreshing = false;
            });
    }

    /// <summary>
    /// Besides comparing, this reattaches each saved collectible to its spawn area by AreaId, so it
    /// must run before the saved list is respawned. For example, server [a, b] against saved [a, c]
    /// fails at index 1.
    /// </summary>
    private bool IsClientDataInSync(CollectibleZoneDataResponse response)
    {
        var isDataInSync = true;

        // If the number of collectibles in zone is not sync'ed...
        if (response.CollectibleList.Count != zoneCollectibles.Count)
        {
            // Data is out of sync. Need to resync.
            isDataInSync = false;
        }
        else
        {
            // Compare a list of collectible from server against client
            for (var i = 0; i < response.CollectibleList.Count; i++)
            {
                var serverCollectible = response.CollectibleList[i];

                string clientCollectible = null;

                if (i < zoneCollectibles.Count)
                {
                    clientCollectible = zoneCollectibles[i].CollectibleId;
                }

                // If the collectible entry in the list at index i is NOT sync'ed...
                if (serverCollectible != clientCollectible)
                {
                    // Data is out of sync. Need to resync.
                    isDataInSync = false;
                    break;
                }

                var collectibleAreaId = zoneCollectibles[i].AreaId;

                // A negative AreaId, or one at or past the current area count, cannot be placed,
                // so the saved data is treated as out of sync. For example, AreaId 3 with only 3
                // areas fails.
                if (collectibleAreaId >= 0 &&
                    null != spawnAreas &&
                    collectibleAreaId < spawnAreas.Length)
                {
                    zoneCollectibles[i].CollectibleSpawnArea = spawnAreas[collectibleAreaId];
                }
                else
                {
                    isDataInSync = false;
                    break;
                }
            }
        }

        return isDataInSync;
    }

    /// <summary>
    /// An unknown id yields an empty list, which leaves ChooseAreaToSpawn with no candidate areas,
    /// so it returns -1.
    /// </summary>
    private static IList<SpawnGroup> GetSpawnGroupForCollectible(string collectibleId)
    {
        var collectibleData = Boot.Instance.ItemSystem.GetCollectibleData(collectibleId);

        if (null == collectibleData)
        {
            return new List<SpawnGroup>();
        }

        return collectibleData.SpawnGroups;
    }

    private int ChooseAreaToSpawn(string collectibleId)
    {
        var spawnGroups = GetSpawnGroupForCollectible(collectibleId);
        // Keeps only the areas whose spawnGroup is among the collectible's allowed spawn groups.
        IList<CollectibleSpawnArea> filteredSpawnAreas = (from area in spawnAreas where null != area && spawnGroups.Contains(area.spawnGroup) select area).ToList();
        
        // Randomize the list
        filteredSpawnAreas = filteredSpawnAreas.Shuffle();
        // Reorder by minimum collectiblespawned
        filteredSpawnAreas = filteredSpawnAreas.OrderBy(a => a.NoOfSpawnedCollectible()).ToList();

        // The shuffle comes before a stable OrderBy, so the first entry is a random pick among the
        // least-filled areas. With areas holding 0, 0 and 2 collectibles, one of the two empty
        // areas is chosen at random.
        if (filteredSpawnAreas.Count > 0)
        {
            var chosenSpawnArea = filteredSpawnAreas.FirstOrDefault();
            // The choice is returned as its index in spawnAreas, and that index becomes the
            // collectible's AreaId.
            return spawnAreas.FindIndex(area => null != area && area == chosenSpawnArea);
        }

        return -1;
    }

    private void SpawnCollectibles(IList<string> collectibles)
    {
        foreach (var collectibleId in collectibles)
        {
            var areaIndexToSpawn = ChooseAreaToSpawn(collectibleId);

            // A collectible with no matching area is skipped and never spawned.
            if (areaIndexToSpawn < 0 || areaIndexToSpawn >= spawnAreas.Length)
            {
                continue;
            }
            
            var choosenSpawnArea = spawnAreas[areaIndexToSpawn];
            // A random point in a horizontal disc of the area's radius. With radius 2 and a sample
            // of (0.5, -0.25), x is offset by 1 and z by -0.5.
            var randomPos = UnityEngine.Random.insideUnitCircle * choosenSpawnArea.radius;
            var position = choosenSpawnArea.transform.position + new Vector3(randomPos.x, 0, randomPos.y);

            if (choosenSpawnArea.hasToSpawnOnNavMesh)
            {
                NavMeshHit hit;
                // Searches up to 1000 units across all navmesh areas (mask -1) for the nearest
                // navmesh point. If none is found, the disc position is kept.
                NavMesh.SamplePosition(position, out hit, 1000, -1);

                if (hit.hit)
                {
                    position = hit.position;
                }
            }
            
            // The record stores its area index and position, so it can be saved and later
            // respawned at the same spot.
            SpawnCollectible(new Collectible
            {
                CollectibleId = collectibleId, 
                CollectibleSpawnArea = choosenSpawnArea, 
                AreaId = areaIndexToSpawn,
                Position = position
            });
        }
    }

    /// <summary>
    /// Respawns saved collectibles at their stored Position without choosing a new area.
    /// </summary>
    private static void SpawnCollectibles(ZoneCollectibles collectibles)
    {
        foreach (var collectible in collectibles)
        {
            SpawnCollectible(collectible);
        }
    }

    private static CollectibleSpawn SpawnCollectibleSpawn(Collectible collectible, Vector3 position)
    {
        var collectibleData = Boot.Instance.ItemSystem.GetCollectibleData(collectible.CollectibleId);

        // Returns null when the collectible has no data or no prefab. SpawnCollectible then skips
        // it, so it never enters SpawnedCollectibles.
        if (null != collectibleData && null != collectibleData.CollectibleSpawnPrefab)
        {
            // The spawn object comes from the pool, so its OnEnable runs again each time it is
            // reused.
            return PoolManager.SpawnInPool(collectibleData.CollectibleSpawnPrefab.transform, position, Quaternion.identity).gameObject.GetComponent<CollectibleSpawn>();
        }

        return null;
    }

    private static void SpawnCollectible(Collectible collectible)
    {
        var instance = SpawnCollectibleSpawn(collectible, collectible.Position);

        if (null != instance)
        {
            instance.SetCollectible(collectible);
        }
    }

    private void UpdateRefreshTimer()
    {
        var now = DateTime.UtcNow;

        // While nextRefreshTime is null, the lifted comparison is false and nothing is requested.
        // Once the time has passed and no request is running, a forced resync starts. While that
        // request runs, the else branch keeps updating timers, which go negative.
        if (now > nextRefreshTime && !isRefreshing)
        {
            RequestCollectiblesForZone(CurrentZone, true);
        }
        else if(nextRefreshTime.HasValue && spawnAreas != null)
        {
            foreach (var spawnArea in spawnAreas)
            {
                now = nextRefreshTime.Value;
                // Each area gets the seconds still left, for example 42.5 when the refresh is 42.5
                // seconds away.
                spawnArea.RefreshTimer = (float)(now.Subtract(DateTime.UtcNow).TotalSeconds);
            }
        }
    }
}
