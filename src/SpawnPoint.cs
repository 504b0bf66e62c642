/*
 * Runs one map location whose wave comes from a SpawnObjectBase asset. The wave has battle
 * entities in SpawnPointEnemies and, while the player is near, character visuals in
 * spawnPointCharacters; null means none exist. SetParent and SetSpawnData restore it from saved
 * data. Update calls SpawnNpc once NextSpawnTime has passed, and CheckSpawn creates or removes
 * visuals by distance. OnClick hands the wave to the game store for battle. OnDefeatEnemy or
 * OnDefeatedByEnemyPet records the outcome, awards XP, places chests, may swap the wave for a pet
 * and schedules the respawn. Gate obstacles block paths until the first defeat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class SpawnPoint : MonoBehaviour
{
	#region ITEM DROP
	/// <summary>
	/// GetChestSpawnPosition reads this to pick where a reward chest is placed.
	/// </summary>
	[SerializeField]
	private ChestSpawnLocationType chestSpawnLocationType = ChestSpawnLocationType.SpawnPoint;
	[SerializeField] 
	private Transform chestLocator;
	#endregion

	#region CHARACTER ROAM
	/// <summary>
	/// Passed to every spawned CharacterVisualController so visuals wander around their spawn
	/// position.
	/// </summary>
	[SerializeField] private bool allowRoam = true;
	[SerializeField] private float roamDistance = 10f;
	#endregion

	/// <summary>
	/// Provides wave data, the respawn timer, rewards, gate and lock requirements. Most methods
	/// dereference it without a null check.
	/// </summary>
	[NotNull] [SerializeField]
	private SpawnObjectBase spawner;

	/// <summary>
	/// Parent in which the chibi will spawn in
	/// </summary>
	[NotNull]
	[SerializeField]
	private Transform characterTransformParent;

	[NotNull] [SerializeField] 
	private GameEvent gameEventShowBattleConfirm;

	[NotNull]
	[SerializeField]
	private SpawnPositionData spawnPositionData;

	[NotNull]
	[SerializeField]
	private GameEventSpawnPoint gameEventShowSpawnBanner;

	[NotNull]
	[SerializeField]
	private GameEventSpawnPoint gameEventHideSpawnBanner;

	[NotNull]
	[SerializeField]
	private GameEvent gameEventEnableTeleporter;

	[NotNull]
	[SerializeField]
	private GameEvent gameEventDisableTeleporter;

	[SerializeField]
	private GameObject[] gateObjects;

	private GuidComponent guidComponent;

	/// <summary>
	/// Counts boss defeats and drives wave scaling, reward choice, the teleporter, and other
	/// points' lock and respawn checks through DefeatCount.
	/// </summary>
	private IntReactiveProperty defeatCount = new IntReactiveProperty(0);

	/// <summary>
	/// UTC time after which Update may spawn a wave. MaxValue blocks spawning until SetSpawnData or
	/// a defeat sets it.
	/// </summary>
	public DateTime NextSpawnTime { get; private set; } = DateTime.MaxValue;

	/// <summary>
	/// Grows only in Pet state and is reset to 0 whenever SpawnNpc creates a wave.
	/// </summary>
	private int tryCount;

	public int TryCount => tryCount;

	public SpawnObjectBase SpawnData => spawner;

	private SpawnManager spawnManager;

	/// <summary>
	/// The last entry is the wave boss (see GetWaveBoss); null means no wave exists.
	/// </summary>
	public List<PlayerEntity> SpawnPointEnemies { get; private set; }

	private List<CharacterVisual> spawnPointCharacters;

	/// <summary>
	/// Cleared by OnEnterBattle and set by OnEnterWorld, so no wave spawns during a battle.
	/// </summary>
	private bool allowSpawn = true;

	private NavMeshObstacle[] gates;

	public enum ChestSpawnLocationType
	{
		Locator,		// Use the chestLocator as spawn location. 
		Character,		// Use the character's spawn location.
		SpawnPoint,		// Use the spawn point as spawn location.
	}

	public enum SpawnPointState
	{
		Enemy,
		Pet,
	}

	public IntReactiveProperty DefeatCount => defeatCount;

	private SpawnPointState spawnState;

	public SpawnPointState SpawnState
	{
		get => spawnState;
		// OnSpawnPointStateChanged fires only on a real change, so assigning the same state is
		// silent.
		private set
		{
			if (spawnState != value)
			{
				spawnState = value;
				OnSpawnPointStateChanged.Invoke();
			}
		}
	}

	public string Guid => guidComponent ? guidComponent.GetGuid().ToString() : string.Empty;
	public Transform EnemyBattlePosition => spawnPositionData.EnemyBattlePosition;
	public Transform HeroBattlePosition => spawnPositionData.HeroBattlePosition;

	public Transform SpawnPosition => spawnPositionData.SpawnPosition1;

	/// <summary>
	/// Set by UpdateCanRespawn; while false, Update never spawns.
	/// </summary>
	private bool canRespawn = true;

	private bool isLocked;
	public bool IsLocked => isLocked;

	private ErrorMessage currentUnlockErrorMessage;

	public ErrorMessage LockedErrorMessage => currentUnlockErrorMessage;

	/// <summary>
	/// Invoked when isLocked has changed.
	/// </summary>
	public UnityEventBool OnLockedChanged { get; } = new UnityEventBool();

	/// <summary>
	/// Invoked when SpawnPointState has changed.
	/// </summary>
	public UnityEvent OnSpawnPointStateChanged { get; } = new UnityEvent();

	/// <summary>
	/// Later calls to InitGate, CheckGate and DisableGate rely on gates collected here.
	/// </summary>
	private void Awake()
	{
		guidComponent = GetComponent<GuidComponent>();
		gates = GetComponentsInChildren<NavMeshObstacle>();
	}

	public void SetParent(SpawnManager spawnMgr)
	{
		spawnManager = spawnMgr;
	}

	/// <summary>
	/// Used when loading zone data. Initializes spawn point data.
	/// </summary>
	public void SetSpawnData(int defeatCount, DateTime spawnTime, SpawnPointState spawnState)
	{
		// The state is set first and then forced to Pet when the configured boss is a pet, so a
		// pet-boss point never loads in Enemy state. Gates and the teleporter then follow the
		// restored count.
		NextSpawnTime = spawnTime;

		// The property is replaced rather than updated, so subscribers to the earlier DefeatCount
		// instance get no further changes.
		this.defeatCount = new IntReactiveProperty(defeatCount);
		DefeatCount.Value = defeatCount;

		SpawnState = spawnState;
		if (SpawnState == SpawnPointState.Enemy && spawner.GetBossPlayerObject()?.CharacterType == CharacterType.Pet)
		{
			SpawnState = SpawnPointState.Pet;
		}

		InitGate();
		UpdateZoneTeleporter();
	}

	/// <summary>
	/// OnLockedChanged is raised only when the value actually flips.
	/// </summary>
	private void SetLocked(bool locked)
	{
		if (isLocked != locked)
		{
			isLocked = locked;
			OnLockedChanged.Invoke(isLocked);
		}
	}

	private PlayerEntity GetWaveBoss()
	{
		return SpawnPointEnemies?.LastOrDefault();
	}

	public CharacterVisual GetWaveBossCharacter()
	{
		return spawnPointCharacters?.LastOrDefault();
	}

	/// <summary>
	/// An empty wave returns null, which leaves SpawnPointEnemies null, so Update keeps calling
	/// SpawnNpc. A pet boss switches the point to Pet state. In Pet state only one entity is made:
	/// the boss itself if it is a pet, or else its PetObject. Example: wave [A, B], B an enemy with
	/// pet P, state Pet gives [P] at B's level.
	/// </summary>
	private List<PlayerEntity> SpawnEnemy(IList<SpawnObjectBase.EnemyData> waveData)
	{
		if (waveData.Count == 0)
		{
			return null;
		}

		SpawnObjectBase.EnemyData bossData = waveData.Last();
		bool petOnly = bossData.EnemyScript.CharacterType == CharacterType.Pet;
		if (petOnly)
		{
			SpawnState = SpawnPointState.Pet;
		}

		if (SpawnState == SpawnPointState.Pet)
		{
			// If spawn state is pet, or if the boss is the pet, disregard the other entities.
			PlayerEntity playerEntity = PlayerEntityFactory.CreatePlayerEntity(petOnly
																				? bossData.EnemyScript
																				: bossData.EnemyScript.PetObject,
																				bossData.EnemyLevel,
																				true,
																				bossData.HealthMultiplier);
			return new List<PlayerEntity>
			{
				playerEntity,
			};
		}

		// In Enemy state there is one entity per wave entry, in wave order, so the boss stays
		// last.
		return waveData.Select(data => PlayerEntityFactory.CreatePlayerEntity(data.EnemyScript, data.EnemyLevel, true, data.HealthMultiplier))
					   .ToList();
	}

	/// <summary>
	/// Only the battle entities are destroyed; visuals are removed separately by DespawnCharacters.
	/// </summary>
	public void DespawnEnemy()
	{
		if (SpawnPointEnemies == null)
		{
			return;
		}

		foreach (PlayerEntity playerEntity in SpawnPointEnemies)
		{
			PlayerEntityFactory.DestroyPlayerEntity(playerEntity.PlayerId);
		}

		SpawnPointEnemies = null;
	}

	/// <summary>
	/// Has no effect without a wave. The respawn timer starts and the point turns to Pet state, but
	/// the defeat count is left unchanged.
	/// </summary>
	public void OnDefeatedByEnemyPet(bool despawn = true)
	{
		if (SpawnPointEnemies != null)
		{
			NextSpawnTime = DateTime.UtcNow.Add(TimeSpan.FromMinutes(spawner.RespawnTimerMins));
			SpawnState = SpawnPointState.Pet;

			if (despawn) {
				DespawnCharacters();
				DespawnEnemy();
			}
			gameEventHideSpawnBanner.Raise(this);

			UpdateZoneTeleporter();
		}
	}

	/// <summary>
	/// In Enemy state this counts the defeat, opens the gates, awards pet XP and places or unlocks
	/// the chest, then either swaps in the boss's pet or despawns. In Pet state, a pet boss counts
	/// as a defeat; otherwise the state follows ShouldRespawnAsPet. The respawn timer is set
	/// afterwards in either case.
	/// </summary>
	public void OnDefeatEnemy(bool despawn = true)
	{
		if (SpawnPointEnemies != null)
		{
			if (despawn) {
				DespawnCharacters();
			}
			PlayerEntity defeatedEnemy = GetWaveBoss();
			// If we are not defeating a Pet...
			if (SpawnState == SpawnPointState.Enemy)
			{
				++defeatCount.Value;
				DefeatCount.Value = defeatCount.Value;

				DisableGate();
				DeactivateGateObject();

				// The count has just been raised, so 1 means the first defeat and selects
				// InitialRewardObject; 2 or more selects RewardObject.
				bool isRespawn = defeatCount.Value > 1;
				RewardObject rewardObject = isRespawn ? spawner.RewardObject : spawner.InitialRewardObject;
				// The reward must contain an XP entry, or First throws. If XP is its only entry,
				// the chest gets a null reward while XP is still awarded.
				RewardData xpRewardData = rewardObject.RewardData.First(reward => reward.ItemObject.ItemId == Singleton<Boot>.Instance.ItemSystem.XpId);
				if (rewardObject.RewardData.All(reward => reward.ItemObject.ItemId == Singleton<Boot>.Instance.ItemSystem.XpId))
				{
					rewardObject = null;
				}
			
				Singleton<Boot>.Instance.AwardSystem.AwardPetXp(xpRewardData, defeatedEnemy.Level);

				// When SpawnChest is set, SpawnNpc already placed a chest keyed by the boss id, so
				// here it is only unlocked.
				if (spawner.SpawnChest)
				{
					// The enemy chest was spawned with the wave, unlock it.
					spawnManager.ChestCollection.UnlockEnemyChest(defeatedEnemy.PlayerId,
																  () => spawnManager.ChestCollection.SaveDatabase());
				}
				else
				{
					// Chest manager spawns chest.
					spawnManager.ChestCollection.SpawnChest(spawnManager.CurrentZone,
															GetChestSpawnPosition(),
															rewardObject,
															defeatedEnemy.PlayerObject, 
															defeatedEnemy.Level,
															isRespawn,
															() => spawnManager.ChestCollection.SaveDatabase());
				}

				// The pet replaces the wave at SpawnedPetLevel with full health, and its visual
				// appears at once because SpawnCharacters clears old visuals first.
				if (defeatedEnemy.PlayerObject.PetObject != null && spawner.ShouldSpawnPet)
				{
					SpawnPointEnemies = new List<PlayerEntity>
					{
						PlayerEntityFactory.CreatePlayerEntity(defeatedEnemy.PlayerObject.PetObject, spawner.SpawnedPetLevel, true, 1f)
					};
					Singleton<Boot>.Instance.GameStore.SetEnemyList(SpawnPointEnemies);
					SpawnState = SpawnPointState.Pet;
					SpawnCharacters();
				}
				else if (despawn)
				{
					DespawnEnemy();
				}
			}
			else if (SpawnState == SpawnPointState.Pet)
			{
				if (spawner.GetBossPlayerObject()?.CharacterType == CharacterType.Pet)
				{
					++defeatCount.Value;
					DefeatCount.Value = defeatCount.Value;
				}
				else
				{
					SpawnState = spawner.ShouldRespawnAsPet
									 ? SpawnPointState.Pet
									 : SpawnPointState.Enemy;
				}

				if (despawn)
				{
					DespawnEnemy();
				}
			}

			gameEventHideSpawnBanner.Raise(this);
		}

		// This runs even without a wave. Example: RespawnTimerMins 1440 gives a respawn 24 hours
		// from now. A point left in Pet state with ShouldRespawnAsPet false keeps its old
		// NextSpawnTime.
		if (SpawnState == SpawnPointState.Enemy || (SpawnState == SpawnPointState.Pet && spawner.ShouldRespawnAsPet))
		{
			NextSpawnTime = DateTime.UtcNow.Add(TimeSpan.FromMinutes(spawner.RespawnTimerMins));
		}

		UpdateZoneTeleporter();
	}

	/// <summary>
	/// Does nothing while a wave exists. The state is then reset from the boss type, which can turn
	/// Pet back to Enemy.
	/// </summary>
	public void SpawnNpc(bool isInitialSpawn)
	{
		if (SpawnPointEnemies == null)
		{
			SpawnPointEnemies = SpawnEnemy(spawner.GetSpawnWaveData(Singleton<Boot>.Instance.GameStore.Player.Level,
																	DefeatCount.Value,
																	isInitialSpawn,
																	SpawnState).ToList());
			if (SpawnPointEnemies != null)
			{
				tryCount = 0;
				Singleton<Boot>.Instance.GameStore.SetEnemyList(SpawnPointEnemies);

				PlayerEntity bossPlayerEntity = GetWaveBoss();
				if (bossPlayerEntity != null)
				{
					SpawnState = bossPlayerEntity.PlayerObject.CharacterType == CharacterType.Pet
									 ? SpawnPointState.Pet
									 : SpawnPointState.Enemy;

					// If it is an Enemy and with chest, then spawn an enemy chest.
					if(bossPlayerEntity.PlayerObject.CharacterType == CharacterType.Enemy && spawner.SpawnChest) {
						// Chest manager spawns chest.
						spawnManager.ChestCollection.SpawnEnemyChest(spawnManager.CurrentZone,
						                                             GetChestSpawnPosition(),
						                                             bossPlayerEntity,
						                                             defeatCount.Value > 0 ? spawner.RewardObject : spawner.InitialRewardObject,
						                                             () => spawnManager.ChestCollection.SaveDatabase());
					}
				}
			}
		}
	}

	/// <summary>
	/// Visuals are removed when SpawnPosition1 is farther than distance and created when this
	/// transform is nearer. At exactly the distance, neither happens. The banner only reacts in
	/// Enemy state.
	/// </summary>
	public void CheckSpawn(Vector3 origin, float distance)
	{
		// Try to dynamically (de)spawn characters when (out) of range.
		if (SpawnPointEnemies == null)
		{
			return;
		}

		if (spawnPointCharacters != null)
		{
			if (Vector3.Distance(spawnPositionData.SpawnPosition1.position, origin) > distance)
			{
				DespawnCharacters();
				if (SpawnState == SpawnPointState.Enemy)
				{
					gameEventHideSpawnBanner.Raise(this);
				}
			}
		}
		else
		{
			if (Vector3.Distance(transform.position, origin) < distance)
			{
				SpawnCharacters();
				
				if (SpawnState == SpawnPointState.Enemy) {
					gameEventShowSpawnBanner.Raise(this);
				}
			}
		}
	}

	/// <summary>
	/// Visuals face 180 degrees about the up axis. Roaming is set up only when the prefab has a
	/// CharacterVisualController.
	/// </summary>
	private CharacterVisual SpawnCharacter(GameObject characterPrefab,
										   Vector3 spawnPosition,
										   string enemyPlayerId,
										   CharacterType characterType)
	{
		CharacterVisual characterVisual = SpawnManager.SpawnCharacter(characterPrefab.transform,
																	  spawnPosition,
																	  Quaternion.AngleAxis(180, Vector3.up),
																	  enemyPlayerId,
																	  characterType,
																	  true,
																	  characterTransformParent);
		CharacterVisualController visualController = characterVisual.GetComponent<CharacterVisualController>();
		if (visualController)
		{
			visualController.Init(spawnPosition, roamDistance, enemyPlayerId, allowRoam);
		}
		
		return characterVisual;
	}

	/// <summary>
	/// Slots are reversed: with three enemies, entity 0 goes to slot 2 and the boss to slot 0
	/// (SpawnPosition1). Entities without a slot get no visual, so this list can be shorter than
	/// SpawnPointEnemies.
	/// </summary>
	private void SpawnCharacters()
	{
		DespawnCharacters();
		spawnPointCharacters = new List<CharacterVisual>();
		for (int i = 0; i < SpawnPointEnemies.Count; ++i)
		{
			PlayerEntity enemyEntityData = SpawnPointEnemies[i];
			Transform spawnTransform = spawnPositionData.GetSpawnPointTransform(SpawnPointEnemies.Count - i - 1);
			if (spawnTransform != null)
			{
				CharacterVisual characterVisual = SpawnCharacter(enemyEntityData.CharacterPrefab,
																 spawnTransform.position,
																 enemyEntityData.PlayerId,
																 enemyEntityData.PlayerObject.CharacterType);
				spawnPointCharacters.Add(characterVisual);
			}
		}
	}

	/// <summary>
	/// Nulling the list lets CheckSpawn recreate visuals later.
	/// </summary>
	public void DespawnCharacters()
	{
		if (spawnPointCharacters != null)
		{
			foreach (CharacterVisual characterVisual in this.spawnPointCharacters)
			{
				characterVisual.Kill();
			}
			spawnPointCharacters = null;
		}
	}

	/// <summary>
	/// Ignored without a wave or while locked. The enemy list and board config are stored before
	/// the confirm event is raised.
	/// </summary>
	public void OnClick()
	{
		if (SpawnPointEnemies != null && !isLocked)
		{
			Singleton<Boot>.Instance.GameStore.SetEnemyList(SpawnPointEnemies);
			Singleton<Boot>.Instance.GameStore.SetBoardConfig(spawner.BoardConfig);
			gameEventShowBattleConfirm.Raise();
			spawnManager.SetSelectedSpawnPoint(this);
		}
	}

	/// <summary>
	/// Checked every frame: the time has passed, no wave exists, no battle is running and the
	/// gatekeeper allows a respawn.
	/// </summary>
	private void Update()
	{
		if (DateTime.UtcNow > NextSpawnTime && SpawnPointEnemies == null)
		{
			if (allowSpawn && canRespawn)
			{
				SpawnNpc(false);
			}
		}
	}

	/// <summary>
	/// Re-enables spawning, restores visuals left from before the battle and re-evaluates gates.
	/// </summary>
	public void OnEnterWorld()
	{
		allowSpawn = true;
		RespawnDefeatedCharacters();
		CheckGate();
	}

	/// <summary>
	/// Runs only if visuals existed before. Visuals still registered in the game store by player id
	/// are reused; missing ones are rebuilt with the same reversed slot mapping.
	/// </summary>
	private void RespawnDefeatedCharacters()
	{
		// If spawnPointCharacters is not null, spawn the defeated ones.
		if(spawnPointCharacters != null)
		{
			spawnPointCharacters.Clear();
			for (int i = 0; i < SpawnPointEnemies.Count; ++i)
			{
				PlayerEntity enemyEntityData = SpawnPointEnemies[i];
				Transform spawnTransform = spawnPositionData.GetSpawnPointTransform(SpawnPointEnemies.Count - i - 1);
			
				if (spawnTransform != null)
				{
					var existCharacter = Singleton<Boot>.Instance.GameStore.characters.Get(enemyEntityData.PlayerId);
					if (existCharacter != null)
					{
						spawnPointCharacters.Add(existCharacter);
					}
					else
					{
						CharacterVisual characterVisual =  SpawnCharacter(enemyEntityData.CharacterPrefab,
						                                                  spawnTransform.position,
						                                                  enemyEntityData.PlayerId,
						                                                  enemyEntityData.PlayerObject.CharacterType);
						spawnPointCharacters.Add(characterVisual);
					}
				}
			}
		}
	}

	public void OnEnterBattle(int battleType)
	{
		allowSpawn = false;

		DisableGate();
	}

	// Called on initialize
	private void InitGate() 
	{
		if(gates != null && gates.Length > 0) {
			bool hasGate = spawner.HasGate;
		
			foreach(NavMeshObstacle gate in gates) {
				gate.enabled = hasGate;
			}
		}
	}
	
	// Called when entering the world.
	private void CheckGate() 
	{
		if(gates != null && gates.Length > 0) {
			// Get last enemy chara.
			PlayerEntity lastEnemy = GetWaveBoss();
			bool hasGate = lastEnemy != null && 
							lastEnemy.PlayerObject.CharacterType == CharacterType.Enemy && 
							spawner.HasGate;
		
			foreach(NavMeshObstacle gate in gates) {
				gate.enabled = hasGate;
			}
			
			if (gateObjects != null && gateObjects.Length > 0)
			{
				foreach (GameObject go in gateObjects)
				{
					go.SetActive(hasGate);
				}
			}
		}
	}

	/// <summary>
	/// Used on battle entry and on the first-defeat path; gate objects are hidden separately by
	/// DeactivateGateObject.
	/// </summary>
	private void DisableGate()
	{
		if (gates != null && gates.Length > 0)
		{
			foreach (NavMeshObstacle gate in gates)
			{
				gate.enabled = false;
			}
		}
	}

	private void DeactivateGateObject()
	{
		if (gateObjects != null && gateObjects.Length > 0)
		{
			foreach (GameObject go in gateObjects)
			{
				go.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The Character and Locator options fall back to this transform when they have no visuals or
	/// no locator; unknown values take the default branch.
	/// </summary>
	private Vector3 GetChestSpawnPosition() 
	{
		switch(chestSpawnLocationType) {
			default:
			case ChestSpawnLocationType.SpawnPoint:
				return transform.position;
			case ChestSpawnLocationType.Character:
				if(spawnPointCharacters != null) {
					return spawnPositionData.SpawnPosition1.position;
				} else {
					return transform.position;
				}
			case ChestSpawnLocationType.Locator:
				if(chestLocator != null) {
					return chestLocator.position;
				} else {
					return transform.position;
				}
		}
	}

	/// <summary>
	/// The hero goes to HeroBattlePosition if present. Visual i goes to battle slot i, with the
	/// first visual facing left and attacking upward. Needs spawnPointCharacters to be non-null.
	/// </summary>
	public void MoveCharactersToBattlePosition(bool respawnPetsInBattle = true, Action onDestinationReached = null)
	{
		CharacterRuntimeDictionary characters = Singleton<Boot>.Instance.GameStore.characters;
		if (characters.Exists(Singleton<Boot>.Instance.GameStore.Player.Reference.Value.PlayerId))
		{
			characters
				.Get(Singleton<Boot>.Instance.GameStore.Player.Reference.Value.PlayerId)
				.MoveToBattlePosition(spawnPositionData.HeroBattlePosition.position,
										   BattleOrientation.FacingRight,
									respawnPetsInBattle);
		}

		// Not sure why, but spawnPointCharacter order is opposite to spawnPointEnemies
		for (int i = 0; i < spawnPointCharacters.Count; ++i)
		{
			CharacterVisual spawnPointCharacter = spawnPointCharacters[i];
			Transform battlePosition = spawnPositionData.GetBattlePointTransform(i);
			if (battlePosition != null)
			{
				BattleOrientation orientation = i == 0 ? BattleOrientation.FacingLeftAttackUp : BattleOrientation.FacingLeft;
				spawnPointCharacter.StoreLastWorldPosition();
				spawnPointCharacter.MoveToBattlePosition(battlePosition.position, orientation, true);
			}
		}

		StartCoroutine(CheckCharactersInPosition(onDestinationReached));
	}

	/// <summary>
	/// Polls once per frame. Enemies are checked only after the hero is at its target or absent,
	/// and the callback runs once all have arrived.
	/// </summary>
	private IEnumerator CheckCharactersInPosition(Action onDestinationReached = null)
	{
		CharacterRuntimeDictionary characters = Singleton<Boot>.Instance.GameStore.characters;
		bool done = true;
		do
		{
			done = true;

			yield return null;

			if (characters.Exists(Singleton<Boot>.Instance.GameStore.Player.Reference.Value.PlayerId) &&
				!characters.Get(Singleton<Boot>.Instance.GameStore.Player.Reference.Value.PlayerId)
						   .VisualController.IsAtTarget())
			{
				done = false;
			}
			else if (spawnPointCharacters != null)
			{
				// Not sure why, but spawnPointCharacter order is opposite to spawnPointEnemies
				for (int i = 0; i < spawnPointCharacters.Count; ++i)
				{
					if (!spawnPointCharacters[i].VisualController.IsAtTarget())
					{
						done = false;
					}
				}
			}
		} while (!done);

		onDestinationReached?.Invoke();
	}

	/// <summary>
	/// The first required spawner whose point has never been defeated locks this point and ends
	/// that loop. Otherwise every required mana without an owned pet locks it, and the last one
	/// checked sets the message. Spawners with no point here are skipped.
	/// </summary>
	public void UpdateLockState()
	{
		bool foundRequirement = false;
		foreach (SpawnObjectBase requiredSpawner in spawner.UnlockedRequirement)
		{
			SpawnPoint requiredSpawnPoint = spawnManager.GetSpawnPointForSpawner(requiredSpawner);
			if (requiredSpawnPoint != null)
			{
				if (requiredSpawnPoint.DefeatCount.Value == 0)
				{
					foundRequirement = true;
					currentUnlockErrorMessage = requiredSpawner.RequirementErrorMessage;
					break;
				}
			}
		}

		if (!foundRequirement)
		{
			PetCollection petCollection = Singleton<Boot>.Instance.SaveSystem.PetCollection;
			foreach (ManaScriptableObject mana in spawner.RequiredPetMana)
			{
				if (petCollection.GetPetForMana(mana) == null)
				{
					foundRequirement = true;
					currentUnlockErrorMessage = mana.RequirePetOfCertainManaError;
				}
			}
		}

		SetLocked(foundRequirement);
	}

	/// <summary>
	/// With a gatekeeper, a respawn is allowed only while the gatekeeper's point is undefeated. If
	/// that point is missing, canRespawn keeps its earlier value. A blocked point loses its wave,
	/// its visuals and its banner.
	/// </summary>
	public void UpdateCanRespawn()
	{
		if (spawner.GateKeeper != null)
		{
			SpawnPoint spawnPoint = spawnManager.GetSpawnPointForSpawner(spawner.GateKeeper);
			if (spawnPoint != null)
			{
				canRespawn = spawnPoint.DefeatCount.Value == 0;
			}
		}
		else
		{
			canRespawn = true;
		}

		if (!canRespawn)
		{
			DespawnEnemy();
			DespawnCharacters();
			gameEventHideSpawnBanner.Raise(this);
		}
	}

	/// <summary>
	/// Only spawners that unlock a teleporter raise events, enabling it after at least one defeat.
	/// </summary>
	private void UpdateZoneTeleporter() 
	{
		if (spawner.UnlocksZoneTeleporter)
		{
			if (defeatCount.Value > 0)
			{
				gameEventEnableTeleporter.Raise();
			}
			else
			{
				gameEventDisableTeleporter.Raise();
			}
		}
	}

	/// <summary>
	/// Enemy-state attempts are not counted.
	/// </summary>
	public void IncreasePetTryCount()
	{
		if (SpawnState == SpawnPointState.Pet)
		{
			++tryCount;
		}
	}
}
