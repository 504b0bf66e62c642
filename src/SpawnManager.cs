/*
 * Tracks the saved progress of every spawn point in each zone and keeps it in sync with the game
 * server. Load fetches the whole progress dictionary once. LoadSpawnData then binds the spawn
 * points under the tagged scene object to the current zone, restores or creates their saved state,
 * saves it back and spawns the player character. In the world, CheckSpawns, battle start and the
 * defeat handlers act on those spawn points, and the selected spawn point drives battle outcomes.
 * DespawnCharacters writes the state back, kills all characters, despawns the zone's chests and
 * clears the spawn points, so LoadSpawnData must run again before the per-spawner methods are
 * used.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UniRx;

/// <summary>
/// SpawnManager handles monster spawning and respawning at pre-defined intervals and when the player
/// walk within a certain range of a spawn point.
/// </summary>
public class SpawnManager : Singleton<SpawnManager>
{
    /// <summary>
    /// Radius passed, together with the origin, to each spawn point's CheckSpawn.
    /// </summary>
    [SerializeField]
    private float spawnDistance = 120f;
    
    [NotNull][SerializeField]
    private CharacterRuntimeDictionary characters = default;
    [NotNull][SerializeField]
    private GameEvent gameEventPlayerSpawned = default;

    [NotNull][SerializeField]
    private ChestCollection chestCollection = default;

    /// <summary>
    /// Spawn points collected by LoadSpawnData. They are null before that and after
    /// DespawnCharacters, and the per-spawner loops index into them without a null check.
    /// </summary>
    private SpawnPoint[] spawners;
    private SpawnPointPlayer spawnPointPlayer;
    /// <summary>
    /// Spawn point chosen through SetSelectedSpawnPoint. Battle movement and the victory and defeat
    /// handlers act only on it and skip their work when it is null.
    /// </summary>
    private SpawnPoint spawnPoint;

    /// <summary>
    /// Zone bound by the last LoadSpawnData. It is empty when no zone or no spawn points were
    /// found, and SaveDatabase then does nothing.
    /// </summary>
    private string currentZone = string.Empty;
    const string SpawnTag = "SpawnManager";

    public SpawnPoint SpawnPoint => spawnPoint;
    public string CurrentZone => currentZone;
    public ChestCollection ChestCollection => chestCollection;
    public SpawnPoint[] Spawners => spawners;

    /// <summary>
    /// Progress keyed first by zone name, then by spawn point Guid. Only Load assigns it, so Load
    /// must complete before any method that reads it.
    /// </summary>
    private NetworkMessages.SpawnDictionary spawnDictionary = default;

    /// <summary>
    /// Set when characters are despawned, so the next SpawnPlayer ignores the stored position and
    /// uses the player spawn point instead.
    /// </summary>
    bool useNewSpawnPosition = false;

    public IObservable<Unit> Load()
    {
        // The returned observable emits only after the server answers, so zone loading can be
        // chained after it.
        return Networking.GameServer.GetPlayerService().RequestSpawnProgression().ContinueWith((message) =>
        {
            var spawnProgressionData = (NetworkMessages.SpawnProgressDataResponse) message.Payload;
            spawnDictionary = spawnProgressionData.SpawnDictionary;
            return Observable.ReturnUnit();
        });
    }

    public IObservable<Unit> SaveDatabase()
    {
        // Both a zone and bound spawn points are needed. Otherwise it completes at once without
        // contacting the server.
        if ( currentZone != string.Empty && spawners != null )
        {
            // not sure if this search should be here, or doing it once
            if ( !spawnDictionary.TryGetValue( currentZone, out var zoneDictionary ) )
            {
                zoneDictionary = new NetworkMessages.ZoneDictionary();
                spawnDictionary.Add( currentZone, zoneDictionary );
            }

            foreach ( var spawnPoint in spawners )
            {
                if ( !zoneDictionary.TryGetValue( spawnPoint.Guid, out var spawnPointData ) )
                {
                    spawnPointData = new NetworkMessages.SpawnPointData();
                    zoneDictionary.Add( spawnPoint.Guid, spawnPointData );
                }

                // NextSpawnTime is stored as UTC file-time ticks, and LoadSpawnData turns it back
                // with DateTime.FromFileTimeUtc.
                spawnPointData.spawnState = spawnPoint.SpawnState;
                spawnPointData.DefeatCount = spawnPoint.DefeatCount.Value;
                spawnPointData.NextSpawnTime = spawnPoint.NextSpawnTime.ToFileTimeUtc();
            }

            // Only this zone's entry is sent, and the returned observable completes after the
            // server replies.
            return Networking.GameServer.GetPlayerService().RequestZoneSpawnProgressionSave( currentZone, zoneDictionary ).ContinueWith(_ => Observable.ReturnUnit());
        }
        else
        {
            return Observable.ReturnUnit();
        }
    }

    /// <summary>
    /// Expects the zone being left. The state is recorded before the characters are killed, while
    /// the spawners still hold their values. The save is sent without waiting, and the method
    /// returns at once.
    /// </summary>
    public IObservable<Unit> DespawnCharacters(string zoneName)
    {
        if ( zoneName == string.Empty )
        {
            return Observable.ReturnUnit();
        }

        if ( spawners == null )
        {
            return Observable.ReturnUnit();
        }
        
        if ( !spawnDictionary.TryGetValue( zoneName, out var zoneDictionary ) )
        {
            zoneDictionary = new NetworkMessages.ZoneDictionary();
            spawnDictionary.Add( zoneName, zoneDictionary );
        }
        
        for ( var i = 0; i < spawners.Length; i++ )
        {
            var spawner = spawners[i];
            if ( !zoneDictionary.TryGetValue( spawner.Guid, out var spawnPointData ) )
            {
                spawnPointData = new NetworkMessages.SpawnPointData();
                zoneDictionary.Add( spawner.Guid, spawnPointData );
            }

            spawnPointData.spawnState = spawner.SpawnState;
            spawnPointData.DefeatCount = spawner.DefeatCount.Value;
            spawnPointData.NextSpawnTime = spawner.NextSpawnTime.ToFileTimeUtc();
        }
        
        characters.ActionOnAll(character =>
        {
            // this will remove all object from the World
            character.Kill();
        });
        
        // Clearing these forces the next LoadSpawnData to collect spawn points afresh. The flag
        // makes the next player spawn use the new zone's player spawn point.
        spawners = null;
        spawnPointPlayer = null;
        useNewSpawnPosition = true;

        // Stop spawning chests on this page.
        chestCollection.DespawnChests( zoneName );
        
        // Subscribe starts the request, but the returned observable does not wait for it.
        Networking.GameServer.GetPlayerService().RequestZoneSpawnProgressionSave( zoneName, zoneDictionary ).Subscribe();
        
        return Observable.ReturnUnit();
    }

    /// <summary>
    /// An empty zone name clears currentZone and returns before touching the scene.
    /// </summary>
    public IObservable<Unit> LoadSpawnData(string zoneName)
    {
        if ( zoneName == string.Empty )
        {
            currentZone = string.Empty;
            return Observable.ReturnUnit();
        }

        var spawnManagerGameObject = GameObject.FindGameObjectWithTag( SpawnTag );
        // If no tagged object exists, spawners keeps its previous value. After DespawnCharacters
        // that value is null, so the method returns with no zone bound.
        if (spawnManagerGameObject)
        {
            spawners = spawnManagerGameObject.GetComponentsInChildren<SpawnPoint>();
            spawnPointPlayer = spawnManagerGameObject.GetComponentInChildren<SpawnPointPlayer>();
        }

        if ( spawners == null )
        {
            currentZone = string.Empty;
            return Observable.ReturnUnit();
        }

        // Keep track on this page now.
        currentZone = zoneName;
        
        // On the first visit to a zone, every spawn point spawns its NPC as an initial spawn, and
        // the resulting state becomes the zone's first saved entry.
        if ( !spawnDictionary.TryGetValue( zoneName, out var zoneDictionary ) )
        {
            zoneDictionary = new NetworkMessages.ZoneDictionary();
            spawnDictionary.Add( zoneName, zoneDictionary );

            for ( var i = 0; i < spawners.Length; i++ )
            {
                var spawner = spawners[i];
                var spawnPointData = new NetworkMessages.SpawnPointData();
                
                // We want to set SpawnManager as the Parent so that future respawned instances will go to the correct child-hierarchy.
                spawner.SetParent( this );
                
                spawner.SpawnNpc( true );
                
                spawnPointData.spawnState = spawner.SpawnState;
                spawnPointData.DefeatCount = spawner.DefeatCount.Value;
                spawnPointData.NextSpawnTime = spawner.NextSpawnTime.ToFileTimeUtc();
                
                zoneDictionary.Add( spawner.Guid, spawnPointData );
            }
        }
        else
        {
            // Clean-up bad database data.
            var badGuids = zoneDictionary.Where(x => spawners.All(y => y.Guid != x.Key)).ToList();
            // Removes saved entries whose Guid matches no spawn point in the scene. For example,
            // saved keys A, B and C with spawn points A and C leave only A and C. The keys are
            // gathered into a list first because the dictionary cannot change while it is being
            // enumerated.
            foreach ( var key in badGuids )
            {
                zoneDictionary.Remove( key.Key );
            }
            
            for ( var i = 0; i < spawners.Length; i++ )
            {
                var spawner = spawners[i];
                spawner.SetParent( this );
                // A spawn point with no saved entry keeps its own state and is not added to the
                // dictionary here.
                if ( zoneDictionary.TryGetValue( spawner.Guid, out var spawnPointData ) )
                {
                    spawner.SetSpawnData( spawnPointData.DefeatCount, DateTime.FromFileTimeUtc( spawnPointData.NextSpawnTime ), spawnPointData.spawnState );

                    // DateTime.MaxValue survives the file-time round trip, and it makes the NPC
                    // spawn at once as an initial spawn.
                    if ( spawner.NextSpawnTime == DateTime.MaxValue )
                    {
                        spawner.SpawnNpc(true);
                    }
                }
            }
        }
        
        // Saves the cleaned or newly built zone entry without waiting. The lock and respawn
        // updates then run on the restored state.
        Networking.GameServer.GetPlayerService().RequestZoneSpawnProgressionSave( zoneName, zoneDictionary ).Subscribe();

        UpdateLockStateForSpawners();
        UpdateRespawnStateForSpawners();
        
        // SpawnPlayer creates a player only if none exists yet.
        SpawnPlayer();
        
        return Observable.ReturnUnit();
    }

    /// <summary>
    /// Refreshes each spawn point's lock state and needs spawners to be bound.
    /// </summary>
    void UpdateLockStateForSpawners()
    {
        for ( var i = 0; i < spawners.Length; i++ )
        {
            spawners[i].UpdateLockState();
        }
    }

    void UpdateRespawnStateForSpawners()
    {
        for ( var i = 0; i < spawners.Length; i++ )
        {
            spawners[i].UpdateCanRespawn();
        }
    }

    /// <summary>
    /// Needs spawners bound by LoadSpawnData. Chests for currentZone are spawned after every spawn
    /// point has been told.
    /// </summary>
    public void OnReturnToWorld()
    {
        for ( var i = 0; i < spawners.Length; i++ )
        {
            var spawner = spawners[i];
            spawner.OnEnterWorld();
        }
        
        chestCollection.SpawnChests(currentZone);
    }

    /// <summary>
    /// battleType goes unchanged to each spawn point. Then the selected spawn point moves its
    /// characters with pet respawn turned on.
    /// </summary>
    public void OnBattleStart(int battleType)
    {
        for ( var i = 0; i < spawners.Length; i++ )
        {
            var spawner = spawners[i];
            spawner.OnEnterBattle( battleType );
        }
        
        MoveCharacterToBattlePosition(battleType, true);
    }

    void SpawnPlayer()
    {
        // reset playerId
        var playerReference = Boot.Instance.GameStore.Player;
        // The id is refreshed from the stored player on each call, so the existence check below
        // uses the current player.
        GameData.Instance.GamePlayerId = playerReference.PlayerEntityId;

        // if no player character - create a new one
        if ( false == characters.Exists( GameData.Instance.GamePlayerId ) )
        {
            // ensure spawn position is on the navmesh
            if ( playerReference.Reference.Value.SpawnPosition.HasValue )
            {
                // A stored position farther than 50 units from any NavMesh point is dropped, so
                // the fallback below replaces it.
                if ( false == NavMesh.SamplePosition(playerReference.Reference.Value.SpawnPosition.Value, out _, 50f,
                    NavMesh.AllAreas) )
                {
                    playerReference.Reference.Value.SpawnPosition = null;
                }
            }

            // setting the default spawn position if the spawn position is invalid
            if ( false == playerReference.Reference.Value.SpawnPosition.HasValue ||
                 playerReference.Reference.Value.SpawnPosition.Value.y < -1000.0f ||
                 useNewSpawnPosition )
            {
                // Example: a stored y of -1500 counts as invalid, as does any position right after
                // despawning. With no player spawn point, the player lands at Vector3.zero.
                playerReference.Reference.Value.SpawnPosition = null == spawnPointPlayer
                    ? Vector3.zero
                    : spawnPointPlayer.transform.position;
                useNewSpawnPosition = false;
            }

            var spawned = SpawnCharacter( playerReference.CharacterPrefab.transform,
                playerReference.Reference.Value.SpawnPosition.Value, Quaternion.identity,
                GameData.Instance.GamePlayerId, CharacterType.Player, true );

            // The spawned-player event is raised only when the prefab has a SpawnTrigger, which
            // also receives this manager.
            var trigger = spawned.GetComponent<SpawnTrigger>();
            if ( trigger != null )
            {
                trigger.RegisterSpawnManager( this );
                gameEventPlayerSpawned.Raise();
            }
            else
            {
                Debug.LogError( "Player character prefab does not have a spawn trigger component" );
            }

            // can't tap on yourself
            spawned.SetUntappable();
            
            // Runs a spawn check from the player's spawn position straight away.
            CheckSpawns( spawned.transform.position );
        }
    }

    /// <summary>
    /// Returns the first bound spawn point whose SpawnData is this asset, or null if none uses it.
    /// </summary>
    public SpawnPoint GetSpawnPointForSpawner( SpawnObjectBase spawnObjectBase )
    {
        return spawners.FirstOrDefault(spawner => spawner.SpawnData == spawnObjectBase);
    }

    public void SpawnChests()
    {
    }

    #region Player Methods

    public void CheckSpawns(Vector3 origin)
    {
        foreach ( var spawn in spawners )
        {
            spawn.CheckSpawn( origin, spawnDistance );
        }
    }

    /// <summary>
    /// Takes the instance from PoolManager and initialises it with the visual entity stored under
    /// characterId.
    /// </summary>
    public static CharacterVisual SpawnCharacter(Transform transform, Vector3 position, Quaternion rotation, string characterId, CharacterType type, bool displayNameplate, Transform parent = null )
    {
        var character = PoolManager.Spawn(transform, position, rotation, parent).GetComponent<CharacterVisual>();
        character.Init(position, characterId, type, displayNameplate, PlayerEntityState.PlayerVisualEntities[characterId]);
        return character;
    }

    public void SetSelectedSpawnPoint( SpawnPoint selectedSpawnPoint )
    {
        spawnPoint = selectedSpawnPoint;
    }

    /// <summary>
    /// With no selected spawn point, the callback runs immediately, so a caller waiting on it still
    /// proceeds.
    /// </summary>
    void MoveCharacterToBattlePosition(int battleType, bool respawnPetsInBattle, Action onDestinationReached = null )
    {
        if ( null != spawnPoint )
        {
            spawnPoint.MoveCharactersToBattlePosition( respawnPetsInBattle, onDestinationReached );
        }
        else
        {
            onDestinationReached?.Invoke();
        }
    }
    #endregion

    /// <summary>
    /// Passes true for despawn, while HandleAfterVictory lets the caller choose. The lock and
    /// respawn state of every spawn point is refreshed after the selected one handles the win.
    /// </summary>
    public void RespawnAfterVictory()
    {
        if ( null != spawnPoint )
        {
            spawnPoint.OnDefeatEnemy(true);
            UpdateLockStateForSpawners();
            UpdateRespawnStateForSpawners();
        }
    }
    
    public void HandleAfterVictory( bool despawn )
    {
        if ( null != spawnPoint )
        {
            spawnPoint.OnDefeatEnemy(despawn);
            UpdateLockStateForSpawners();
            UpdateRespawnStateForSpawners();
        }
    }
    
    /// <summary>
    /// Pet-defeat counterpart of RespawnAfterVictory, with despawn fixed to true.
    /// </summary>
    public void RespawnAfterPetDefeat()
    {
        if ( null != spawnPoint )
        {
            spawnPoint.OnDefeatedByEnemyPet(true);
            UpdateLockStateForSpawners();
            UpdateRespawnStateForSpawners();
        }
    }
    
    public void HandleAfterDefeatByEnemyPet( bool despawn )
    {
        if ( null != spawnPoint )
        {
            spawnPoint.OnDefeatedByEnemyPet(despawn);
            UpdateLockStateForSpawners();
            UpdateRespawnStateForSpawners();
        }
    }

    /// <summary>
    /// Searches every zone and answers from the first entry with this Guid. It returns true when
    /// that entry's DefeatCount is above zero, and false when the count is zero or no zone holds
    /// the Guid.
    /// </summary>
    public bool IsSpawnPointDefeated(string spawnPointGuid)
    {
        foreach(var pair in spawnDictionary)
        {
            var zoneDictionary = pair.Value;
            foreach (var spawnPointPair in zoneDictionary)
            {
                if(spawnPointPair.Key == spawnPointGuid)
                {
                    return spawnPointPair.Value.DefeatCount > 0;
                }
            }
        }

        return false;
    }
}
