using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Playables;
using UniRx;

/// <summary>
/// Keeps track of the character's state and updates its representation in the game world.
/// </summary>
public class CharacterVisual : MonoBehaviour, IKillable, ITappable, IVolume
{
    [NotNull]
    [SerializeField]
    private CharacterRuntimeDictionary characters;

    [NotNull]
    [SerializeField]
    private GameEventString gameEventCharacterSpawned;

    [NotNull]
    [SerializeField]
    private GameEventString gameEventCharacterDespawned;

    [NotNull]
    [SerializeField]
    private GameEventString gameEventCharacterTapped;

    [NotNull]
    [SerializeField]
    private GameEventString gameEventBattleCharacterTapped;

    [NotNull]
    [SerializeField]
    private GameEventMana gameEventUIShowPetSelection;
    
    [NotNull]
    [SerializeField]
    private GameEvent gameEventBattleEnded;

    [NotNull]
    [SerializeField]
    private GameEvent gameEventReturnToWorld;

    [NotNull]
    [SerializeField]
    private GameEventInt gameEventCharacterEnrageCountdown;

    [SerializeField]
    private Vector3 battlePositionOffset;

    [SerializeField]
    private Transform projectileOrigin;

    [SerializeField]
    private Transform projectileDestination;

    [SerializeField]
    [NotNull]
    private CharacterDirector characterDirector;

    [NotNull]
    [SerializeField]
    private Transform fxXpGainPrefab;

    [NotNull]
    [SerializeField]
    private Transform fxLevelUpPrefab;

    [NotNull]
    [SerializeField]
    private Transform fxEvolvePrefab;

    [NotNull]
    [SerializeField]
    private Transform fxLocator;

    [SerializeField]
    private Transform enrageLocator;

    [SerializeField]
    private Transform enragePrefab;

    [NotNull]
    [SerializeField]
    private CharacterAnimationDictionary characterAnimationDictionary;

    [SerializeField]
    private float attackingDistance;

    [NotNull]
    [SerializeField]
    private Transform disabledVfxRoot;
    
    [NotNull]
    [SerializeField]
    private Transform disabledVfxPrefab;

    [NotNull]
    [SerializeField]
    private Transform characterRoot;
    
    [SerializeField]
    private float followStartDistanceSqr = 100.0f;

    [SerializeField]
    private UnityEvent OnCriticalHitStart = new UnityEvent();

    [SerializeField]
    private UnityEvent OnCriticalHitEnd = new UnityEvent();

    /// <summary>
    /// Subscriptions to the events of the current player entity
    /// </summary>
    private readonly CompositeDisposable playerSubscriptions = new CompositeDisposable();

    /// <summary>
    /// Subscriptions to the global game events
    /// </summary>
    private readonly CompositeDisposable eventSubscriptions = new CompositeDisposable();

    private PlayerEntityVisual playerEntityVisual;

    /// <summary>
    /// Navigation component for pets
    /// </summary>
    private NavMeshAgent agent;

    /// <summary>
    /// Exact type of character
    /// </summary>
    private CharacterType characterType;

    /// <summary>
    /// If set, we returned to the world and need to run to here
    /// </summary>
    private Vector3? lastWorldPosition;

    /// <summary>
    /// Should we move to our target?
    /// </summary>
    private bool move;

    /// <summary>
    /// The thing we follow
    /// </summary>
    private Transform followTarget;

    /// <summary>
    /// Handles state for capturing wild pets
    /// </summary>
    private CaptureVisual captureVisual;

    /// <summary>
    /// Interfaces with a NavMeshAgent to navigate pet characters in the direction we control
    /// </summary>
    private CharacterVisualController visualController;

    /// <summary>
    /// Spawns pets that've been tamed
    /// </summary>
    private CharacterPetVisual petVisual;

    private NavMeshPath navPath;

    public bool IsAlive { get; private set; }
    private bool displayNameplate = true;

    public Collider CharacterCollider { get; private set; }
    public CharacterState CurrentUnitState { get; private set; }
    public Transform ProjectileDestination => projectileDestination;
    public NavMeshAgent NavAgent => agent;
    public CharacterType CharacterType => characterType;
    public Vector3 BattlePositionOffset => battlePositionOffset;
    public PlayerEntityVisual PlayerEntityVisual => playerEntityVisual;
    public string InstanceId { get; private set; }
    public bool DisplayNameplate => displayNameplate;
    public bool IsFollowing => followTarget != null;
    public CharacterPetVisual PetVisual => petVisual;
    public CharacterVisualController VisualController => visualController;

    private bool isTappable;
    private BattleOrientation battleOrientation;
    private Transform disabledVfx;
    private Transform enrageVfx;

    private void Awake()
    {
        CharacterCollider = GetComponentInChildren<Collider>();
        agent = GetComponent<NavMeshAgent>();
        captureVisual = GetComponentInChildren<CaptureVisual>();
        visualController = GetComponent<CharacterVisualController>();
        petVisual = GetComponent<CharacterPetVisual>();
    }

    private void OnEnable()
    {
        // Clear disposes the old subscriptions but leaves the container usable. This matters
        // because pooled objects are enabled again and must not stack duplicate handlers.
        eventSubscriptions.Clear();
        
        gameEventBattleEnded.Event.AsObservable().Subscribe(_ => { OnBattleEnded(); }).AddTo(eventSubscriptions);
        
        gameEventReturnToWorld.Event.AsObservable().Subscribe(_ => { OnReturnToWorld(); }).AddTo(eventSubscriptions);

        if (agent)
        {   
            // Always re-enabled, since a disabled agent never reports being on a nav mesh. Pooled
            // instances come back wherever they were despawned, and Init warps them onto the mesh.
            agent.enabled = true;
        }
    }
    
    private void OnDisable()
    {
        eventSubscriptions.Clear();
        playerSubscriptions.Clear();

        // Ends any critical-hit effect, because a despawn in the middle of an attack would
        // otherwise skip the attack's end callbacks.
        OnCriticalHitEnd.Invoke();
    }

    private void Update()
    {
        // Skipped while in BattleMove so the follow logic cannot override a scripted move to a
        // battle spot or its completion callback.
        if (CurrentUnitState != CharacterState.BattleMove && followTarget && agent.isOnNavMesh)
        {
            var distanceToTargetSqr = (followTarget.position - transform.position).sqrMagnitude;
            var currentSpeedSqr = agent.velocity.sqrMagnitude;
            
            // Following only restarts once the agent has fully settled: no path pending, zero
            // velocity, nothing left to travel, and no move already running. With the default
            // followStartDistanceSqr of 100, the owner must be more than 10 units away before the
            // pet sets off.
            if (!agent.pathPending &&
                currentSpeedSqr <= 0.0f &&
                agent.remainingDistance <= 0.0f &&
                !move &&
                distanceToTargetSqr > followStartDistanceSqr)
            {
                move = true;
            }

            if (move)
            {
                visualController?.SetTarget(followTarget);
                
                // Once a follow has started, move stays latched until the controller reports
                // arrival, so the pet does not stop early when it drops back under the start
                // distance.
                move = move && visualController.IsAtTarget() == false;
            }
            else
            {
                visualController?.SetTarget(null);
            }

            UpdateState(move ? CharacterState.Moving : CharacterState.Idle);
        }
    }

    /// <summary>
    /// This means you can tap the character and something cool will probably happen.
    /// </summary>
    public void SetTappable()
    {
        isTappable = true;
    }

    /// <summary>
    /// If we tap on the character, nothing will happen.
    /// </summary>
    public void SetUntappable()
    {
        isTappable = false;
    }

    private void OnBattleEnded()
    {
        OnCriticalHitEnd.Invoke();
        ChangeState(CharacterState.Idle);
        petVisual?.SpawnPetsInWorld();
        FaceCamera();
    }

    private void OnReturnToWorld()
    {
        // Idle is applied and the agent enabled first. These hold unless a stored world position
        // overrides them below.
        ChangeState(CharacterState.Idle);
        if (agent)
        {
            agent.enabled = true;
        }

        // Run toward our stored world position
        if (lastWorldPosition != null)
        {
            // The agent is disabled again while the controller runs the character back. It is only
            // re-enabled in the arrival callback, and the stored spot is cleared so the next
            // battle can store a fresh one.
            if (agent)
            {
                agent.enabled = false;
            }
            ChangeState(CharacterState.BattleMove);

            visualController?.SetTargetPosition(lastWorldPosition.Value, () =>
            {
                if (agent)
                {
                    agent.enabled = true;
                }
                ChangeState(CharacterState.Idle);
                FaceCamera();
            });

            lastWorldPosition = null;
        }

        visualController?.DisableRoaming();

        if (enrageVfx)
        {
            PoolManager.Despawn(enrageVfx);
            enrageVfx = null;
        }
    }

    /// <summary>
    /// This initializes a character prefab to be what it should be (gets called when a character is spawned.)
    /// </summary>
    /// <param name="instanceId">The instance Id used for the CharacterRuntimeDictionary</param>
    public void Init(Vector3 position, string instanceId, CharacterType type, bool displayNameplate, PlayerEntityVisual playerEntityVisual)
    {
        InstanceId = instanceId;
        this.displayNameplate = displayNameplate;

        // Kill any existing visual for this character.
        var visual = characters.Get(instanceId);
        if (visual != null)
        {
            visual.Kill();
        }

        characters.Add(InstanceId, this);
        characterType = type;
        ChangeState(CharacterState.Idle);
        IsAlive = true;

        // Reset back to world settings
        lastWorldPosition = null;

        // If agent, warp to the closest point on the nav mesh
        if (agent)
        {
            // The spawn point is snapped to the nav mesh within 30 units. If no point is found,
            // the agent is not warped and keeps its previous position.
            if (NavMesh.SamplePosition(position, out var closestPoint, 30.0f, NavMesh.AllAreas))
            {
                agent.Warp(closestPoint.position);
            }
        }
        else
        {
            transform.position = position;
        }

        followTarget = null;
        isTappable = true;
        SetPlayerEntityVisual(playerEntityVisual);

        gameEventCharacterSpawned.Raise(InstanceId);
    }

    /// <summary>
    /// Unregisters the character, cleans up its effects and despawns the GameObject.
    /// </summary>
    public void Kill()
    {
        // Makes Kill idempotent. It can be reached from the death animation's completion as well
        // as from direct calls, and it must despawn the pooled object only once.
        if (!IsAlive)
        {
            return;
        }

        IsAlive = false;
        if (!string.IsNullOrEmpty(InstanceId))
        {
            // The despawn event is raised before removal, so listeners can still look this
            // character up in the dictionary.
            gameEventCharacterDespawned.Raise(InstanceId);
            characters.Remove(InstanceId);
        }

        if (captureVisual)
        {
            captureVisual.Kill();
        }

        if (enrageVfx)
        {
            PoolManager.Despawn(enrageVfx);
            enrageVfx = null;
        }
        // Cleared so a pooled instance carries no id until Init runs again. A second Kill also
        // skips the event and the dictionary removal.
        InstanceId = string.Empty;
        characterDirector.ResetPlayable();

        PoolManager.Despawn(transform);
    }

    /// <summary>
    /// Moves the character to its battle position, then turns it to its battle orientation and starts idling
    /// </summary>
    public void MoveToBattlePosition(Vector3 battlePosition, BattleOrientation battleOrientation, bool spawnPetInBattle = true)
    {
        this.battleOrientation = battleOrientation;

        visualController?.DisableRoaming();
        visualController?.SetTargetPosition(battlePosition, () =>
        {
            UpdateBattleOrientation();

            if (spawnPetInBattle)
            {
                petVisual?.SpawnPetsInBattle();
            }
            
            BattleIdle();
        });

        // The agent is disabled after the target is handed to the controller, so the controller
        // alone moves the character until the arrival callback orients it, spawns pets and idles.
        agent.enabled = false;
        ChangeState(CharacterState.BattleMove);
    }

    public void StoreLastWorldPosition()
    {
        // Only the first call is kept until OnReturnToWorld clears it. Repeated calls during a
        // battle therefore still return the character to where it stood before the battle.
        if (lastWorldPosition == null)
        {
            lastWorldPosition = transform.position;
        }
    }

    public void MoveToFollowTarget()
    {
        move = true;
    }

    public void Tap()
    {
        if (!isTappable)
        {
            return;
        }

        // The pet selection check comes first, so a following pet in the Pet_Management scene
        // never raises the world or battle tap events.
        if (Singleton<CameraManager>.Instance.ActiveScene == GameStateManager.eScene.Pet_Management && characterType == CharacterType.Pet && IsFollowing)
        {
            gameEventUIShowPetSelection.Raise(playerEntityVisual.PlayerObject.abilityLoadout.Mana);
        }
        else if (Singleton<GameStateManager>.Instance.IsInWorld)
        {
            gameEventCharacterTapped.Raise(InstanceId);
        }
        else
        {
            gameEventBattleCharacterTapped.Raise(InstanceId);
        }
    }

    public Vector3 GetPosition(LocationType locationType)
    {
        var location = transform.position;

        switch (locationType)
        {
            case LocationType.Ground:
            {
                location = transform.position;
                break;
            }

            case LocationType.Center:
            {
                // Without a collider, Center and Head fall back to the ground position.
                if (null != CharacterCollider)
                {
                    location = CharacterCollider.bounds.center;
                }

                break;
            }

            case LocationType.Head:
            {
                if (null != CharacterCollider)
                {
                    // Place it at the top of the Character's collider.
                    location = new Vector3(CharacterCollider.bounds.center.x, CharacterCollider.bounds.max.y,
                            CharacterCollider.bounds.center.z);
                }

                break;
            }
        }

        return location;
    }


    /// <summary>
    /// Changes the state only if it differs from the current one
    /// </summary>
    public void UpdateState(CharacterState newState)
    {
        if (CurrentUnitState != newState)
        {
            ChangeState(newState);
        }
    }

    /// <summary>
    /// This is a fancier way to update state (directly sets state and also plays new animation)
    /// </summary>
    /// <returns>How long the animation will play</returns>
    public double ChangeState(CharacterState newState)
    {
        // The state is set and the animation restarted even when the state is unchanged. Use
        // UpdateState to avoid restarting a looping animation.
        CurrentUnitState = newState;

        return PlayCharacterAnimation();
    }

    /// <summary>
    /// This updates animations based on state
    /// </summary>
    /// <returns>How long the animation will play</returns>
    private double PlayCharacterAnimation()
    {
        if (characterDirector != null)
        {
            // Only Idle, Moving, BattleMove and Dead have timelines here. Other states, BattleIdle
            // included, return 0 and play nothing, which is why BattleIdle plays its own timeline.
            switch (CurrentUnitState)
            {
                case CharacterState.Idle:
                    if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.WorldIdle, out var timelineData))
                    {
                        characterDirector.Play(timelineData.TimelineAsset, timelineData.WrapMode);
                        return timelineData.TimelineAsset.duration;
                    }

                    break;
                
                case CharacterState.Moving:
                case CharacterState.BattleMove:
                    if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.WorldRun, out timelineData))
                    {
                        characterDirector.Play(timelineData.TimelineAsset, timelineData.WrapMode);
                        return timelineData.TimelineAsset.duration;
                    }

                    break;
                
                case CharacterState.Dead:
                    if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleDeath, out timelineData))
                    {
                        // Kill is passed as the completion callback, so the character despawns
                        // when the death timeline finishes.
                        characterDirector.Play(timelineData.TimelineAsset, timelineData.WrapMode, Kill);
                        return timelineData.TimelineAsset.duration;
                    }
                    break;

                default:
                    break;
            }
        }

        return 0f;
    }

    /// <summary>
    /// Subscribes this visual to the "On" events of the PlayerEntityVisual so it plays the matching animations in battle
    /// </summary>
    public void SetPlayerEntityVisual(PlayerEntityVisual player)
    {
        playerEntityVisual = player;
        // Drops the previous player's handlers first, so reassigning the player does not leave
        // animations driven by two entities.
        playerSubscriptions.Clear();

        player.OnTakeDamage.AsObservable().Subscribe(TakeDamage).AddTo(playerSubscriptions);
        player.OnHeal.AsObservable().Subscribe(Heal).AddTo(playerSubscriptions);

        player.OnAttack.AsObservable()
            .Subscribe(pair => { Attack(pair.Item1, pair.Item2); })
            .AddTo(playerSubscriptions);

        player.OnUseItem.AsObservable().Subscribe(UseItem).AddTo(playerSubscriptions);
        player.OnActivateAbility.AsObservable().Subscribe(Activate).AddTo(playerSubscriptions);
        player.OnEnabled.AsObservable().Subscribe(OnPlayerEnabled).AddTo(playerSubscriptions);
        player.OnEnrage.AsObservable().Subscribe(OnPlayerEnrage).AddTo(playerSubscriptions);

        if (player.AbilityLoadout != null)
        {
            Singleton<Boot>.Instance.GameStore.GetManaVisual(player.AbilityLoadout.ManaScript).OnManaChanged.AsObservable().Subscribe(OnManaUpdate).AddTo(playerSubscriptions);

            player.AbilityLoadout.OnCast.AsObservable().Subscribe(modifiers =>
            {
                // The cast animation plays only when the current ability asks for it. The
                // modifiers are passed through to Cast unchanged.
                if (player.AbilityLoadout.AbilityScript.PlayCastAnimation)
                {
                    Cast(modifiers);
                }
            }).AddTo(playerSubscriptions);
        }
    }

    private void OnManaUpdate(int mana)
    {
        // This fires on every mana change at or above the cost, not only on the crossing. For
        // example, with cost 3, the values 3 and then 4 both play Ready.
        if (mana >= playerEntityVisual.PlayerObject.abilityLoadout.Cost)
        {
            Ready();
        }
    }

    /// <summary>
    /// This sets the pet's follow target when in the overworld.
    /// But also has to do some stuff if it's in battle. See MoveToBattlePosition
    /// </summary>
    public void SetFollowTarget(Transform follow, bool inBattle)
    {
        followTarget = follow;

        // The agent is warped next to the follow target within 30 units before any battle move. If
        // no nav mesh point is found, it stays put.
        if (NavMesh.SamplePosition(followTarget.position, out var closestPoint, 30.0f, NavMesh.AllAreas))
        {
            agent.Warp(closestPoint.position);
        }

        if (inBattle)
        {
            visualController?.SetTarget(followTarget, () =>
            {
                UpdateBattleOrientation();
                BattleIdle();
            });

            // In battle the agent is turned off and the controller moves the pet to the target.
            // Arrival orients it and switches to BattleIdle.
            agent.enabled = false;
            ChangeState(CharacterState.BattleMove);
        }

        visualController?.DisableRoaming();
    }

    public void SetBattleOrientation(BattleOrientation orientation)
    {
        battleOrientation = orientation;
    }

    /// <summary>
    /// This nudges the pet a little bit forward *kind of* based on the monster's position...
    /// </summary>
    public void MovePetCloserForSniffing()
    {
        visualController?.MovePetCloserForSniffing();
        ChangeState(CharacterState.BattleMove);
        visualController?.DisableRoaming();
    }
    

    /// <summary>
    /// This nudges the pet a little bit forward *kind of* based on the monster's position...
    /// </summary>
    public void MovePetCloserForEating()
    {
        visualController?.MovePetCloserForEating();
        ChangeState(CharacterState.BattleMove);
        visualController?.DisableRoaming();
    }

    /// <summary>
    /// This moves the pet a little bit away *kind of* based on the monster's position...
    /// </summary>
    public void MovePetFurtherForRunningAway()
    {
        visualController?.MovePetFurtherForRunningAway();
        ChangeState(CharacterState.BattleMove);
        visualController?.DisableRoaming();
    }

    /// <summary>
    /// Turn the character to face and direction based on left, right, camera, away from camera 
    /// </summary>
    public void UpdateBattleOrientation()
    {
        // The rotation is replaced with a turn about world up. FacingCamera uses a half turn and
        // FacingAwayFromCamera no turn, so the two face opposite ways. Any other
        // value leaves the rotation unchanged.
        switch (battleOrientation)
        {
            case BattleOrientation.FacingRight:
                transform.rotation = Quaternion.AngleAxis(90.0f, Vector3.up);
                break;

            case BattleOrientation.FacingLeft:
            case BattleOrientation.FacingLeftAttackUp:
                transform.rotation = Quaternion.AngleAxis(-90.0f, Vector3.up);
                break;

            case BattleOrientation.FacingCamera:
                transform.rotation = Quaternion.AngleAxis(180.0f, Vector3.up);
                break;

            case BattleOrientation.FacingAwayFromCamera:
                transform.rotation = Quaternion.AngleAxis(0.0f, Vector3.up);
                break;
        }
    }

    public void OnXpGained()
    {
        PlayFx(fxXpGainPrefab);
    }

    public void OnLevelUp()
    {
        PlayFx(fxLevelUpPrefab);
    }

    public void OnEvolve()
    {
        PlayFx(fxEvolvePrefab);
    }

    /// <summary>
    /// Called when the player entity is enabled/disabled during the battle.
    /// </summary>
    public void OnPlayerEnabled(bool isEnabled)
    {
        // Any enable change clears the enrage effect. OnPlayerEnrage respawns it at turn 0.
        if (enrageVfx)
        {
            PoolManager.Despawn(enrageVfx);
            enrageVfx = null;
        }
        
        if (!isEnabled)
        {
            // The disabled effect is spawned once and reused. Its particle systems replay on every
            // further disable until an enable despawns it.
            if (disabledVfx == null)
            {
                disabledVfx = PoolManager.Spawn(disabledVfxPrefab, disabledVfxRoot);
                disabledVfx.localPosition = Vector3.zero;
            }

            foreach (var particleSystem in disabledVfx.GetComponents<ParticleSystem>())
            {
                particleSystem.Play();
            }
        }
        else
        {
            if (disabledVfx)
            {
                PoolManager.Despawn(disabledVfx);
                disabledVfx = null;
            }
        }
    }

    public void OnPlayerEnrage(int turn)
    {
        gameEventCharacterEnrageCountdown.Raise(turn);
        
        // The countdown is raised every turn, but the effect spawns only at turn 0, only when both
        // prefab and locator are set, and only if none is showing.
        if (turn == 0 && enragePrefab != null && enrageLocator != null && enrageVfx == null)
        {
            enrageVfx = PoolManager.Spawn(enragePrefab, enrageLocator);
        }
    }

    /// <summary>
    /// Spawn the VFX prefab (and parent it to the correct spot) then, after a duration, despawn it
    /// </summary>
    private void PlayFx(Transform fxPrefab)
    {
        var fx = PoolManager.Spawn(fxPrefab, Vector3.zero, Quaternion.identity, fxLocator);
        if (fx != null)
        {
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localRotation = Quaternion.identity;

            var particles = fx.gameObject.GetComponent<ParticleSystemCleanUp>();
            var particleSystem = fx.GetComponent<ParticleSystem>();
            // Despawn is scheduled through ParticleSystemCleanUp after the particle duration, or
            // after 1 second when the prefab has no ParticleSystem. For example, a 2 s system is
            // returned after 2 s.
            particles?.CleanUpAfterDuration(() => { PoolManager.Despawn(fx); }, particleSystem == null ? 1.0f : particleSystem.main.duration);
            particleSystem?.Play();
        }
    }

    /// <summary>
    /// Because we look towards the camera.  Because that's how the great gods of battle would have it.
    /// </summary>
    public void FaceCamera()
    {
        transform.rotation = Quaternion.AngleAxis(180.0f, Vector3.up);
    }

    /// <summary>
    /// Because we like to look at the camera with cool swag.
    /// </summary>
    public void FaceCameraTilted()
    {
        // 135 degrees is 45 degrees short of the straight camera-facing half turn used by
        // FaceCamera.
        transform.rotation = Quaternion.AngleAxis(135.0f, Vector3.up);
    }

    [Button]
    public void Heal(int healAmt)
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleHeal, out var timelineData))
        {
            characterDirector.Play(timelineData.TimelineAsset, playerEntityVisual.AnimationLane, playerEntityVisual.AnimationLane, playerEntityVisual.AnimationLane, timelineData.WrapMode, BattleIdle);
        }
    }

    [Button]
    public void TakeDamage(PlayerActionTakeDamage action)
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleOnTakeDamage, out var timelineData))
        {
            characterDirector.Play(timelineData.TimelineAsset, CommandPlayback.Lane.Board | playerEntityVisual.AnimationLane, playerEntityVisual.AnimationLane, playerEntityVisual.AnimationLane, timelineData.WrapMode, BattleIdle);
        }
    }

    [Button]
    public void Activate(bool isEnrageAbility)
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleCast, out var timelineData))
        {
            var boardLane = playerEntityVisual.AnimationLane;
            // Board is added to the lane mask if any of the entity's abilities blocks the board.
            // This differs from Cast, which checks only the loaded ability.
            if (playerEntityVisual.Abilities.Any(ability => ability.AbilityScript.BlocksBoard))
            {
                boardLane |= CommandPlayback.Lane.Board;
            }

            characterDirector.Play(timelineData.TimelineAsset, CommandPlayback.Lane.Board | playerEntityVisual.AnimationLane, boardLane, playerEntityVisual.AnimationLane, timelineData.WrapMode, BattleIdle);
        }
    }

    [Button]
    public void Cast(EffectModifiers modifiers)
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleCast, out var timelineData))
        {
            var boardLane = playerEntityVisual.AnimationLane;
            if (playerEntityVisual.AbilityLoadout != null && playerEntityVisual.AbilityLoadout.AbilityScript.BlocksBoard)
            {
                boardLane |= CommandPlayback.Lane.Board;
            }

            characterDirector.Play(timelineData.TimelineAsset, CommandPlayback.Lane.Board | playerEntityVisual.AnimationLane, boardLane, playerEntityVisual.AnimationLane, timelineData.WrapMode, BattleIdle);
        }
    }
    
    public void Attack(string target, HashSet<BuffTag> buffTags)
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleAttack, out var timelineData))
        {
            var targetPlayerEntity = characters.Get(target);

            // Set some timeline settings to get the attack target and such.
            // Only allow melee to attack to a certain distance away.
            if (targetPlayerEntity != null)
            {
                var dir = ((targetPlayerEntity.transform.position - transform.position));
                var dirMag = dir.magnitude;
                // A worked example: a target 10 units away with attackingDistance 2 gives
                // attackTarget 8, so the lunge ends 8/10 of the way along dir, 2 units short of
                // the target. A target already within attackingDistance clamps to 0, so the attack
                // target is the attacker's own position.
                var attackTarget = Math.Max(0.0f, dirMag - attackingDistance);
                var targetPosition = (transform.position + ((attackTarget / dirMag) * dir));
                characterDirector.SetAttackTarget(targetPosition);
                characterDirector.SetStartPosition(transform.position);
            }

            // Either the Critical or the Bonus tag counts as critical. The flag is captured before
            // Play, so the callbacks use the value from when the attack started.
            var isCriticalHit = false;
            if (buffTags.Contains(BuffTag.Critical) || buffTags.Contains(BuffTag.Bonus))
            {
                isCriticalHit = true;
            }
            
            var lane = playerEntityVisual.AnimationLane | PlayerEntityVisual.GetLaneForPlayer(target);

            // OnCriticalHitEnd appears in two callbacks so the effect is ended on either path.
            // BattleIdle also invokes it, so extra end calls must be harmless.
            characterDirector.Play(timelineData.TimelineAsset, playerEntityVisual.AnimationLane, lane, playerEntityVisual.AnimationLane, timelineData.WrapMode, () =>
            {
                if (isCriticalHit)
                {
                    OnCriticalHitEnd.Invoke();
                }
                
                BattleIdle();
            }, () =>
            {
                if (isCriticalHit)
                {
                    OnCriticalHitEnd.Invoke();
                }
            }, () =>
            {
                if (isCriticalHit)
                {
                    OnCriticalHitStart.Invoke();
                }
            });
        }
    }

    [Button]
    public void ThrowItem(Item item, string targetPlayerId)
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleUseItemOnTarget, out var timelineData))
        {
            var targetPlayerEntity = characters.Get(targetPlayerId);

            // Set some timeline settings to get the attack target and such.
            if (targetPlayerEntity != null)
            {
                characterDirector.SetAttackTarget(targetPlayerEntity.ProjectileDestination == null ? targetPlayerEntity.transform.position : targetPlayerEntity.projectileDestination.position);
                characterDirector.SetStartPosition(projectileOrigin == null ? transform.position : projectileOrigin.transform.position);
            }
            var lane = playerEntityVisual.AnimationLane | PlayerEntityVisual.GetLaneForPlayer(targetPlayerId);
            characterDirector.SetItem(item.ItemObject);
            characterDirector.Play(timelineData.TimelineAsset, CommandPlayback.Lane.Board | playerEntityVisual.AnimationLane, lane, playerEntityVisual.AnimationLane, timelineData.WrapMode, BattleIdle);
        }
    }

    public float ThrowTamingItem(Transform item, string targetPlayerId)
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleUseItemOnTarget, out var timelineData))
        {
            var targetPlayerEntity = characters.Get(targetPlayerId);

            // Set some timeline settings to get the attack target and such.
            if (targetPlayerEntity != null)
            {
                var targetTransform = targetPlayerEntity.ProjectileDestination == null ? targetPlayerEntity.transform : targetPlayerEntity.projectileDestination;
                // Aims 2 units along the target's forward axis from its projectile destination, or
                // from its root when it has none. The throw starts 0.5 units above this
                // character's collider center.
                characterDirector.SetAttackTarget(targetTransform.position + targetTransform.forward * 2.0f);
                
                characterDirector.SetStartPosition(GetPosition(LocationType.Center) + transform.up * 0.5f);
            }
            
            characterDirector.SetItem(item);
            // Hold keeps the final frame and no completion callback is passed, so the character
            // does not return to BattleIdle by itself. Callers use the returned duration to time
            // the next step.
            characterDirector.Play(timelineData.TimelineAsset, DirectorWrapMode.Hold);

            return (float) timelineData.TimelineAsset.duration;
        }

        return 0.0f;
    }

    [Button]
    public void UseItem(ItemUseAction itemAction)
    {
        // An item whose source and target are the same player plays the self animation; any other
        // target plays the on-target animation.
        var state = itemAction.SourcePlayerId == itemAction.TargetPlayerId ? AnimationState.BattleUseItemOnSelf : AnimationState.BattleUseItemOnTarget;
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(state, out var timelineData))
        {
            var targetPlayerEntity = characters.Get(itemAction.TargetPlayerId);

            // Set some timeline settings to get the attack target and such.
            if (targetPlayerEntity != null)
            {
                characterDirector.SetAttackTarget(targetPlayerEntity.ProjectileDestination == null ? targetPlayerEntity.transform.position : targetPlayerEntity.projectileDestination.position);
                characterDirector.SetStartPosition(projectileOrigin == null ? transform.position : projectileOrigin.transform.position);
            }
            var lane = playerEntityVisual.AnimationLane | PlayerEntityVisual.GetLaneForPlayer(itemAction.TargetPlayerId);
            var item = Singleton<Boot>.Instance.ItemSystem.GetItem(itemAction.ItemId);
            characterDirector.SetItem(item);
            characterDirector.Play(timelineData.TimelineAsset, CommandPlayback.Lane.Board | playerEntityVisual.AnimationLane, lane, playerEntityVisual.AnimationLane, timelineData.WrapMode, BattleIdle);
        }
    }

    [Button]
    public void Ready()
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleReady, out var timelineData))
        {
            characterDirector.Play(timelineData.TimelineAsset, CommandPlayback.Lane.Up, CommandPlayback.Lane.None, playerEntityVisual.AnimationLane, timelineData.WrapMode, BattleIdle);
        }
    }

    public void BattleIdle()
    {
        OnCriticalHitEnd.Invoke();
        // The state is set before playing the idle timeline. ChangeState plays nothing for
        // BattleIdle, so this timeline is the one that stays.
        ChangeState(CharacterState.BattleIdle);

        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.BattleIdle, out var timelineData))
        {
            characterDirector.Play(timelineData.TimelineAsset, timelineData.WrapMode);
        }
    }

    public float TryCapturing()
    {
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.TryCapturing, out var timelineData))
        {
            // Returns to BattleIdle when done. The returned duration lets callers wait for the
            // attempt to finish.
            characterDirector.Play(timelineData.TimelineAsset, timelineData.WrapMode, BattleIdle);
            return (float) timelineData.TimelineAsset.duration;
        }

        return 0f;
    }

    public float CaptureSuccess()
    {
        // Plays the Eat timeline with no completion callback, so the character stays on its final
        // state until something else changes it.
        if (characterAnimationDictionary.AnimationDictionary.TryGetValue(AnimationState.Eat, out var timelineData))
        {
            characterDirector.Play(timelineData.TimelineAsset, timelineData.WrapMode);
            return (float) timelineData.TimelineAsset.duration;
        }

        return 0f;
    }

    public void PlayPetEmotionDuringTaming(TameVisualFx.PetEmotion emotion)
    {
        captureVisual.OnEmotion(emotion);
    }

    public void ResetDirector()
    {
        characterDirector.ResetPlayable();
    }

    public void ToggleRootVisible(bool isVisible)
    {
        characterRoot?.gameObject.SetActive(isVisible);
    }
}
