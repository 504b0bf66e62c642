/*
 * Base asset type describing a spawn point's encounter. Through read-only properties it exposes
 * rewards, a list of other spawn assets, pet and chest options, board setup and required mana.
 * Subclasses supply the enemy waves and the boss, and they may override respawn timing, gating and
 * whether respawning is allowed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class SpawnObjectBase : ScriptableObject
{
    [Serializable]
    public struct EnemyData
    {
        public PlayerObject EnemyScript;
        public int EnemyLevel;
        public float HealthMultiplier;

        public EnemyData(PlayerObject enemyScript, int enemyLevel, float healthMultiplier = 1f)
        {
            this.EnemyScript = enemyScript;
            this.EnemyLevel = enemyLevel;
            this.HealthMultiplier = healthMultiplier;
        }
    }

    [SerializeField]
    private RewardObject rewardObject;
    [SerializeField]
    private RewardObject initialRewardObject;
    [SerializeField]
    private List<SpawnObjectBase> unlockedRequirement = new List<SpawnObjectBase>();
    [SerializeField]
    private bool shouldSpawnPet;
    [SerializeField]
    private bool shouldRespawnAsPet;
    [SerializeField]
    private SpawnObjectGateKeeper gateKeeper;
    [SerializeField]
    private bool unlocksZoneTeleporter;
    [SerializeField]
    private string levelName;
    [SerializeField]
    private bool spawnChest;
    [SerializeField]
    private int spawnedPetLevel;
    [SerializeField]
    private BoardConfig boardConfig;
    [SerializeField]
    private bool allowRespawn = true;
    [SerializeField]
    private List<ManaScriptableObject> requiredPetMana = new List<ManaScriptableObject>();
    [SerializeField]
    private ErrorMessage requirementErrorMessage;

    /// <summary>
    /// Public as well as serialized, so it can be set per asset and also changed at runtime.
    /// </summary>
    [SerializeField] 
    public bool IsAlwaysPetCaptureSuccess = false;

    public RewardObject RewardObject => rewardObject;

    public RewardObject InitialRewardObject => initialRewardObject;

    public List<SpawnObjectBase> UnlockedRequirement => unlockedRequirement;

    /// <summary>
    /// playerLevel, defeatCount, isInitialSpawn and the spawn point's state are all available to a
    /// subclass when it chooses the wave.
    /// </summary>
    public abstract IEnumerable<EnemyData> GetSpawnWaveData( int playerLevel, int defeatCount, bool isInitialSpawn, SpawnPoint.SpawnPointState spawnPointState );

    /// <summary>
    /// Zero unless a subclass overrides it. SpawnObject returns its own serialized timer.
    /// </summary>
    public virtual int RespawnTimerMins => 0;

    public virtual bool HasGate => false;

    /// <summary>
    /// Virtual so a subclass can fix the rule. SpawnObject checks it when deciding whether a
    /// defeated point gets enemies again.
    /// </summary>
    public virtual bool AllowRespawn => allowRespawn;

    public bool SpawnChest => spawnChest;

    public bool ShouldSpawnPet => shouldSpawnPet;
    public int SpawnedPetLevel => spawnedPetLevel;

    public bool ShouldRespawnAsPet => shouldRespawnAsPet;

    public SpawnObjectGateKeeper GateKeeper => gateKeeper;
    public bool UnlocksZoneTeleporter => unlocksZoneTeleporter;
    public string LevelName => levelName;
    public abstract PlayerObject GetBossPlayerObject();
    
    public BoardConfig BoardConfig => boardConfig;
    public ErrorMessage RequirementErrorMessage => requirementErrorMessage;
    public List<ManaScriptableObject> RequiredPetMana => requiredPetMana;
}
