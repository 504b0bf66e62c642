/*
 * Moves the local player's NavMeshAgent in response to tap-to-move, attack, capture and collect
 * requests, each run as a coroutine. Starting a new coroutine is always preceded by CancelMove,
 * which stops all coroutines, so at most one movement runs at a time. The running coroutine polls
 * CheckMovement every frame until the player is within its stopping distance, and that check also
 * cancels the move when the player has barely moved for longer than timeStuckLimit. Arrival goes
 * through CompleteMove, then raises the matching battle or collect event. Cancel and complete each
 * raise their own event and reset the shared tracking fields.
 */
using NetworkMessages;
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using JetBrains.Annotations;
using System.Linq;

/// <summary>
/// Handles all the player's movement
/// </summary>
public class WorldPlayerMovement : AbstractSimulation
{
    #region Inspector Fields
    
    [NotNull][SerializeField]
    private CharacterRuntimeDictionary characters = default;

    [NotNull][SerializeField]
    private GameEvent gameEventPlayerMovementCancelled = default;

    [NotNull][SerializeField]
    private GameEvent gameEventPlayerMovementComplete = default;

    // we can't have both onCollect and onCancel in the same event (1st version of Collect/Moveset/Events) because they are both GameEvents with no parameters
    [SerializeField] 
    private GameEvent onCollectCollectibleCancel = default;

    [SerializeField] 
    private GameEventCollectible onCollectCollectible = default;
    [SerializeField] 
    private GameEventChest onCollectChest = default;
    
    // gameEvent to hide the nameplate on other players
    [NotNull][SerializeField]
    private GameEvent gameEventHideNameplates = default;

    [NotNull][SerializeField]
    private GameEventVector3 gameEventPlayerMovementState = default;
    
    [NotNull][SerializeField]
    private GameEventInt gameEventBattleStarted = default;

    [NotNull][SerializeField]
    private GameEvent gameEventGameStarted = default;

    [NotNull][SerializeField]
    private ItemCollection itemCollection = default;
    [NotNull][SerializeField]
    private ObjectTag foodTag = default;
    [NotNull][SerializeField]
    private GameEventErrorMessage gameEventErrorMessage = default;
    [SerializeField]
    private ErrorMessage captureErrorMessage = default;
    #endregion

    #region Events

    /// <summary>
    /// Stopping distance for plain tap-to-move.
    /// </summary>
    [SerializeField] private float movementDistance = 1f;
    /// <summary>
    /// Stopping distance for collectibles and chests.
    /// </summary>
    [SerializeField] private float collectionDistance = 4f;
    /// <summary>
    /// Compared against a squared distance in SetPlayerAgentDestination, so the default of 4 means
    /// the goal must move more than 2 units before the destination is updated.
    /// </summary>
    [SerializeField] private float minimumDistanceFromAgentDestination = 4f;
    /// <summary>
    /// Seconds of near-zero movement after which CheckMovement cancels the move.
    /// </summary>
    [SerializeField] private float timeStuckLimit = .3f;
    /// <summary>
    /// Stopping distance used when walking up to a character to attack or capture it.
    /// </summary>
    [SerializeField] private float engageDistance = 4.5f;
    #endregion
    

    #region Local Fields

    private CharacterVisual playerCharacter;
    private NavMeshAgent playerAgent;

    /// <summary>
    /// While set, move, attack, capture, collect and teleport requests are refused. CancelMove and
    /// CompleteMove clear it.
    /// </summary>
    private bool isBlock = false;
    /// <summary>
    /// Goal of the current tap-to-move. It is non-null while one is running, which lets a new tap
    /// retarget the move instead of restarting it.
    /// </summary>
    private Vector3? targetPosition;
    /// <summary>
    /// Position seen on the previous CheckMovement call. Null means the next call starts a fresh
    /// stuck measurement.
    /// </summary>
    private Vector3? lastPlayerPosition;
    
    private float timeStuck;
    /// <summary>
    /// Reused across taps, so a new NavMeshPath is not allocated each time.
    /// </summary>
    private NavMeshPath path;
    #endregion

    /// <summary>
    /// Rebinds the player character and agent by GamePlayerId. The agent is re-enabled only if it
    /// is already placed on the NavMesh.
    /// </summary>
    public void VerifyPlayerSpawnPosition()
    {
        // get player character
        SetPlayer(GameData.Instance.GamePlayerId);

        if ( !playerCharacter )
        {
            // no player character
            return;
        }
        
        // re-enable the Spawned player if the character is still there
        NavMeshAgent playerAgent = playerCharacter.GetComponent<NavMeshAgent>();
        if (playerAgent != null && playerAgent.isOnNavMesh)
        {
            playerAgent.enabled = true;
        }
    }
    /// <summary>
    /// Resets the tracking state and stops coroutines without raising the cancel events that
    /// CancelMove raises.
    /// </summary>
    public void Clear()
    {
        playerAgent = null;
        playerCharacter = null;
        lastPlayerPosition = null;
        isBlock = false;
        targetPosition = null;
        StopAllCoroutines();
    }
    

    public void CancelMove()
    {
        // SetDestination needs an enabled agent on the NavMesh. Pointing the agent at its own next
        // position makes it stop where it is.
        if ( playerAgent && playerAgent.enabled && playerAgent.isOnNavMesh )
        {
            playerAgent.SetDestination(playerAgent.nextPosition);
        }

        playerCharacter?.UpdateState( CharacterState.Idle );
        StopAllCoroutines();
        onCollectCollectibleCancel.Raise();
        gameEventPlayerMovementCancelled.Raise();

        lastPlayerPosition = null;
        timeStuck = 0f;
        targetPosition = null;
        isBlock = false;
    }

    /// <summary>
    /// Returns whether the player is within stoppingDistance of the target. It also tracks being
    /// stuck: each call where the player moved less than 0.01 units adds the frame time. At 60
    /// frames per second that is about 0.0167 s per call, so with a limit of 0.3, roughly 19 still
    /// frames cancel the move.
    /// </summary>
    private bool CheckMovement(Vector3 currentPlayerPosition, Vector3 targetPosition, float stoppingDistance)
    {

        if (lastPlayerPosition != null)
        {
            Vector3 diff = lastPlayerPosition.Value - currentPlayerPosition;
            
            if ( diff.magnitude < 0.01f )
            {
                timeStuck += Time.deltaTime;
            }
            else
            {
                timeStuck = 0f;
            }

            lastPlayerPosition = currentPlayerPosition;
            
            if ( timeStuck > timeStuckLimit )
            {
                CancelMove();
            }
        }
        else
        {
            timeStuck = 0f;
            lastPlayerPosition = currentPlayerPosition;
        }

        Vector3 distance = currentPlayerPosition - targetPosition;

        return distance.magnitude < stoppingDistance;
    }

    private IEnumerator DoMoveToPosition(Vector3 targetPosition, float stoppingDistance)
    {
        // The one-frame wait puts the cancel on a later frame than the request that started the
        // coroutine.
        if (null == playerAgent)
        {
            yield return null;
            // no player character 
            CancelMove();
            yield break;
        }

        // are we already there?
        if ( CheckMovement(playerAgent.transform.position, targetPosition, stoppingDistance) )
        {
            // Already within range, so the move completes on the next frame without ever setting a
            // destination.
            yield return null;
            CompleteMove();
            yield break;
        }

        // move
        playerAgent.destination = ( targetPosition );
        gameEventPlayerMovementState.Raise(targetPosition);
        playerCharacter?.UpdateState( CharacterState.Moving );

        // wait until we arrived
        yield return new WaitUntil( () => CheckMovement(playerAgent.transform.position, targetPosition, stoppingDistance));

        // we arrived at the position
        CompleteMove();
    }

    /// <summary>
    /// Unlike DoMoveToPosition, this reads the targetPosition field on every check, so
    /// MovePlayerToPosition can change the goal while it keeps running. The caller has already set
    /// the agent's destination.
    /// </summary>
    private IEnumerator DoMoveToTargetPosition( float stoppingDistance)
    {
        if (null == playerAgent )
        {
            yield return null;
            // no player character 
            CancelMove();
            yield break;
        }

        // are we already there?
        if ( CheckMovement(playerAgent.transform.position, targetPosition.GetValueOrDefault(), stoppingDistance) )
        {
            yield return null;
            CompleteMove();
            yield break;
        }

        playerCharacter?.UpdateState( CharacterState.Moving );

        // wait until we arrived
        yield return new WaitUntil( () => CheckMovement(playerAgent.transform.position, targetPosition.GetValueOrDefault(), stoppingDistance));

        // we arrived at the position
        CompleteMove();
    }
    
    /// <summary>
    /// Similar to DoMoveToPosition but it continues to track the target.
    /// </summary>
    private IEnumerator DoMoveToTarget(Transform target, float stoppingDistance)
    {
        if (null == playerAgent || null == target)
        {
            yield return null;
            // no player character 
            CancelMove();
            yield break;
        }

        playerCharacter?.UpdateState( CharacterState.Moving );

        // The destination is refreshed each frame so that a moving target is followed, and
        // SetPlayerAgentDestination skips small changes. The loop also ends if the agent becomes
        // disabled.
        while ( true )
        {
            var targetPosition = target.position;
            SetPlayerAgentDestination( targetPosition );
            
            // Check if we're at target.
            if ( CheckMovement(playerAgent.transform.position, targetPosition, stoppingDistance) || !playerAgent.isActiveAndEnabled)
            {
                break;
            }

            yield return null;
        }

        // We arrived at the position.
        CompleteMove();
    }

    IEnumerator DoMoveToAttackCharacter(CharacterVisual targetCharacter)
    {
        if ( null == targetCharacter )
        {
            yield return null;
            CancelMove();
            yield break;
        }

        // Runs the follow as a nested coroutine. OnReachAttackPosition is reached only if the
        // follow finishes without StopAllCoroutines cutting it off.
        yield return DoMoveToTarget( targetCharacter.transform, engageDistance );
        
        OnReachAttackPosition();
    }

    IEnumerator DoMoveToCaptureCharacter(CharacterVisual targetCharacter)
    {
        if ( null == targetCharacter )
        {
            yield return null;
            CancelMove();
            yield break;
        }
        
        yield return DoMoveToTarget( targetCharacter.transform, engageDistance);
        
        // we arrived at the position
        OnReachCapturePosition();
    }
    
    /// <summary>
    /// characters.Get may return nothing, hence the null-conditional calls. The player is forced to
    /// Idle when bound.
    /// </summary>
    private void SetPlayer( string playerCharacterId )
    {
        playerCharacter = characters.Get( playerCharacterId );
        playerAgent = playerCharacter?.GetComponent<NavMeshAgent>();
        playerCharacter?.ChangeState( CharacterState.Idle );
    }

    public void TeleportPlayerToPosition( Vector3 position )
    {
        if ( isBlock )
        {
            return; 
        }
        
        if ( null != playerAgent )
        {
            // Warp places the agent at the position instantly, without pathing.
            playerAgent.Warp(position);
        }
    }

    public void MovePlayerToPosition(Vector3 position)
    {
        // When blocked, the current move is cancelled as well as the new one being refused.
        if ( isBlock )
        {
            CancelMove();
            return;
        }
        
        if ( null == playerAgent )
        {
            // character is removed, but we can still get the touch event
            return;
        }

        path ??= new NavMeshPath();

        // Check if destination is valid
        if ( NavMesh.CalculatePath(playerAgent.nextPosition, position, NavMesh.AllAreas, path) )
        {
            // If no tap-move is running, whatever else is active is cancelled and a new tap-move
            // starts. Otherwise only the goal is swapped, and the running coroutine picks it up.
            if ( null == targetPosition)
            {
                CancelMove();
                // The last path corner becomes the goal, so with a partial path the player heads
                // for the nearest reachable point. When no path is found, any current move is left
                // untouched.
                var destination = path.corners.Last();
                targetPosition = destination;
                playerAgent.destination = destination;
                StartCoroutine(DoMoveToTargetPosition(movementDistance));
            }
            else
            {
                var destination = path.corners.Last();
                targetPosition = destination;
                playerAgent.destination = destination;
            }

            gameEventPlayerMovementState.Raise(targetPosition.Value);
        }
    }

    void SetPlayerAgentDestination(Vector3 position)
    {
        if ( null == playerAgent)
        {
            return;
        }

        // Let's try and not update if the destination is within a certain threshold.
        if ( Vector3.SqrMagnitude( playerAgent.destination - position) > minimumDistanceFromAgentDestination )
        {
            // Example: a current destination 1.5 units away gives 2.25, which is not above 4, so
            // it is kept. At 2.5 units the squared distance is 6.25, so the destination is
            // updated.
            playerAgent.destination = position;
        }
    }

    public void MovePlayerToAttack( string targetCharacterId)
    {
        if ( isBlock )
        {
            return; 
        }

        // Cancels first, so an unknown target still stops the current move.
        CancelMove();

        var targetCharacter = characters.Get(targetCharacterId);
        if ( null == targetCharacter )
        {
            return;
        }

        StartCoroutine( DoMoveToAttackCharacter( targetCharacter ) );
    }

    public void MovePlayerToCapture(  string targetCharacterId )
    {
        if ( isBlock )
        {
            return; 
        }

        CancelMove();

        var targetCharacter = characters.Get(targetCharacterId);
        if ( null == targetCharacter )
        {
            return;
        }
        
        StartCoroutine( DoMoveToCaptureCharacter( targetCharacter ) );
    }

    #region Capture
    /// <summary>
    /// Raises BattleType.Puzzle as its int value and hides the nameplates for the battle.
    /// </summary>
    private void OnReachAttackPosition()
    {
        gameEventBattleStarted.Raise((int)BattleType.Puzzle);
        gameEventHideNameplates.Raise();
    }
    
    private void OnReachCapturePosition()
    {
        // Capture also raises the game-started event, which the attack path does not.
        gameEventBattleStarted.Raise((int)BattleType.PetCapture);
        gameEventGameStarted.Raise();
        gameEventHideNameplates.Raise();
    }
    #endregion
    

    #region Collectable methods 

    /// <summary>
    /// The collect event is raised after the walk completes. If the move is cancelled,
    /// StopAllCoroutines ends this coroutine first and nothing is collected.
    /// </summary>
    IEnumerator DoMoveToCollectible(Collectible collectible)
    {
        yield return DoMoveToPosition(collectible.Position, collectionDistance);
        onCollectCollectible.Raise(collectible);
    }
    
    public void MovePlayerToCollect( Collectible collectible )
    {
        if ( isBlock )
        {
            return; 
        }

        CancelMove();
        StartCoroutine( DoMoveToCollectible( collectible ) );
    }
    
    IEnumerator DoMoveToChest( Chest chest )
    {
        yield return DoMoveToPosition(chest.SpawnPosition, collectionDistance);
        onCollectChest.Raise(chest);
    }
    
    public void MovePlayerToCollect( Chest chest )
    {
        if ( isBlock )
        {
            return; 
        }

        CancelMove();
        StartCoroutine( DoMoveToChest( chest ) );
    }
    #endregion
    

    /// <summary>
    /// Stops the agent in place and resets the same fields as CancelMove, but raises only the
    /// movement-complete event.
    /// </summary>
    void CompleteMove()
    {
        if ( null != playerAgent )
        {
            playerAgent.destination = playerAgent.nextPosition;
        }

        playerCharacter?.UpdateState( CharacterState.Idle );
        gameEventPlayerMovementComplete.Raise();

        lastPlayerPosition = null;
        timeStuck = 0f;
        targetPosition = null;
        isBlock = false;
    }
}
