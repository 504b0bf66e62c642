/*
 * Moves a character in one of two ways: NavMesh roaming around an origin, or direct steering
 * toward a battle target. While roaming, Update switches between Idle and Moving. Idle sends the
 * NavMeshAgent to a random point within roamDistance. Moving waits until the agent has nearly
 * stopped and then idles for a random time drawn from idleDuration. When not roaming and the state
 * is BattleMove, the transform moves straight toward target or destination at agent speed and
 * fires reachedCallback once within stoppingDistance. The taming methods act only when this
 * instance is the current enemy; they set origin and destination relative to the player character.
 * Init must run before roaming, and the avoidance priority is recomputed on Init and whenever
 * roaming is toggled.
 */
using System;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

public class CharacterVisualController : MonoBehaviour
{
    [NotNull, SerializeField] private CharacterRuntimeDictionary characters;
    [NotNull, SerializeField] private CharacterVisual characterVisual;

    /// <summary>
    /// NavMeshAgent treats a lower avoidancePriority as more important, so battle (10) outranks
    /// non-roaming (20), which outranks roaming (50).
    /// </summary>
    [SerializeField] private int roamingPriority = 50;
    [SerializeField] private int nonRoamingPriority = 20;
    [SerializeField] private int battlePriority = 10;

    /// <summary>
    /// Bounds in seconds for each random idle pause.
    /// </summary>
    [MinMaxSlider(0.0f, 20.0f)] public Vector2 idleDuration = new Vector2(2.5f, 5.0f);
    /// <summary>
    /// Countdown shared by the Idle and Moving states; it is decremented only while roaming.
    /// </summary>
    private float elapsed = 0;

    private NavMeshAgent agent;
    /// <summary>
    /// Null until Init, and Update never roams without it.
    /// </summary>
    private Vector3? roamOrigin;

    private string instanceId;

    [SerializeField] private float stoppingDistance = 0.35f;

    private const float speed = 3.0f;

    private bool isRoaming;

    private float roamDistance;

    /// <summary>
    /// Cached in OnEnable, so a new stoppingDistance only takes effect on the next enable.
    /// </summary>
    private float stoppingDistanceSq;

    private Action reachedCallback;

    /// <summary>
    /// Fractions of the pet-to-player span used by the sniffing and eating moves.
    /// </summary>
    [SerializeField] private float sniffingDistanceRatio = 0.33f;
    [SerializeField] private float eatingDistanceRatio = 0.35f;

    private Vector3? destination;

    /// <summary>
    /// Start of the taming span; null until a positive-ratio move or OnResistanceChanged sets it.
    /// </summary>
    private Vector3? origin;

    private Transform target;

    /// <summary>
    /// The last retreat point set by OnResistanceChanged, and the span end it was measured against.
    /// </summary>
    private Vector3? retreat;
    private Vector3 retreatSpanEnd;

    public void Init(Vector3 roamOrigin, float roamDistance, string instanceId, bool isRoaming)
    {
        this.roamOrigin = roamOrigin;
        this.instanceId = instanceId;
        this.isRoaming = isRoaming;
        this.roamDistance = roamDistance;

        UpdatePriority();
    }

    public void DisableRoaming()
    {
        this.isRoaming = false;

        UpdatePriority();
    }

    public void EnableRoaming()
    {
        this.isRoaming = true;

        UpdatePriority();
    }

    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    private void OnEnable()
    {
        stoppingDistanceSq = stoppingDistance * stoppingDistance;
    }

    private void OnDisable()
    {
        // Clearing on disable keeps a stale battle move or callback from resuming after the
        // component is re-enabled.
        reachedCallback = null;
        destination = null;
        target = null;
    }

    private void Update()
    {
        if (isRoaming && roamOrigin != null && agent.isActiveAndEnabled)
        {
            // Roaming discards battle movement, so leaving roaming later does not resume an old
            // move.
            destination = null;
            origin = null;
            target = null;

            float delta = Time.deltaTime;
            elapsed -= delta;

            switch (this.characterVisual.CurrentUnitState)
            {
                case CharacterState.Idle:
                    UpdateIdle();
                    break;
                case CharacterState.Moving:
                    UpdateMove();
                    break;
            }
        }
        else
        {
            if (characterVisual.CurrentUnitState == CharacterState.BattleMove)
            {
                // Falls back to the constant speed when there is no agent; MoveTowards never
                // overshoots the location.
                float delta = (agent == null ? speed : agent.speed) * Time.deltaTime;

                var location = transform.position;
                // target takes precedence over destination; with neither, the location is the
                // current position, IsAtTarget is true, and a pending callback fires on this
                // frame.
                if (target != null)
                {
                    location = target.position;
                }
                else if (destination != null)
                {
                    location = destination.Value;
                }

                transform.position = Vector3.MoveTowards(transform.position, location, delta);
                transform.LookAt(location);

                if (IsAtTarget())
                {
                    // Cleared after invoking, so each callback fires at most once per SetTarget or
                    // SetTargetPosition.
                    this.reachedCallback?.Invoke();
                    this.reachedCallback = null;
                }
            }
        }
    }

    private void UpdatePriority()
    {
        // Called from Init, which may run before Awake has fetched the agent; in that case no
        // priority is set.
        if (!agent)
        {
            return;
        }

        // Battle states are checked first, and pets then always use the roaming priority whatever
        // isRoaming is.
        if (characterVisual.CurrentUnitState == CharacterState.BattleIdle ||
            characterVisual.CurrentUnitState == CharacterState.BattleMove)
        {
            agent.avoidancePriority = battlePriority;
            return;
        }

        if (characterVisual.CharacterType == CharacterType.Pet)
        {
            agent.avoidancePriority = roamingPriority;
            return;
        }

        agent.avoidancePriority = isRoaming ? roamingPriority : nonRoamingPriority;
    }

    private void UpdateMove()
    {
        // Once the countdown expires, the agent's speed is checked every frame until it drops
        // below 0.1.
        if (elapsed <= 0.0f)
        {
            var velocity = agent.velocity;
            if (velocity.magnitude < 0.1f)
            {
                // Example: with idleDuration (2.5, 5), the pause falls between 2.5 and 5 seconds.
                elapsed = UnityEngine.Random.Range(idleDuration.x, idleDuration.y);
                this.characterVisual.UpdateState(CharacterState.Idle);
            }
        }
    }

    private void UpdateIdle()
    {
        if (elapsed <= 0.0f)
        {
            // The unit-circle point scaled by roamDistance is laid on the XZ plane around
            // roamOrigin, with the circle's y used as z.
            Vector2 circle = UnityEngine.Random.insideUnitCircle * roamDistance;

            Vector3 destination = (Vector3)roamOrigin;

            destination.x += circle.x;
            destination.z += circle.y;

            // Snaps to the nearest NavMesh point within 50 units; if none is found, the agent
            // keeps its old path but the state still becomes Moving.
            NavMesh.SamplePosition(destination, out var hit, 50.0f, NavMesh.AllAreas);
            if (hit.hit)
            {
                agent.SetDestination(hit.position);
            }

            // A fixed 1 s delay before Moving checks the velocity, so the agent has time to start
            // before it is judged to have stopped.
            elapsed = 1.0f;

            this.characterVisual.UpdateState(CharacterState.Moving);
        }
    }

    public void RotatePetDuringTamingSuccess()
    {
        Singleton<Boot>.Instance.GameStore.Enemy.Reference.Value.PlayerId.Equals(instanceId);
    }

    public void MovePetDuringTaming(float distanceRatio)
    {
        // Only the pet that is the current enemy responds.
        if (Singleton<Boot>.Instance.GameStore.Enemy.Reference.Value.PlayerId.Equals(instanceId) == false)
        {
            return;
        }

        // A positive ratio re-anchors the span at the current position; zero or a negative ratio
        // reuses the last origin, so -1 places the pet as far beyond that origin as the player is
        // on the other side.
        if (distanceRatio > 0.0f)
        {
            this.origin = transform.position;
        }

        var roomId = GameData.Instance.GamePlayerId;

        if(string.IsNullOrEmpty(roomId))
        {
            return;
        }

        // With no earlier anchor, a non-positive ratio has nothing to measure from and does
        // nothing.
        if (this.origin == null)
        {
            return;
        }

        var playerCharacterVisual = this.characters.Get(roomId);

        // Example: origin (0,0,0), player at (9,0,0) and ratio 0.33 give a destination of
        // (2.97,0,0).
        this.destination = Vector3.LerpUnclamped(this.origin.Value, playerCharacterVisual.transform.position, distanceRatio);


        this.characterVisual.ChangeState(CharacterState.BattleMove);
    }

    public void MovePetCloserForSniffing()
    {
        MovePetDuringTaming(sniffingDistanceRatio);
    }

    public void MovePetCloserForEating()
    {
        MovePetDuringTaming(eatingDistanceRatio);
    }

    public void MovePetFurtherForRunningAway()
    {
        MovePetDuringTaming(-1.0f);
    }

    public void OnResistanceChanged(float resistance)
    {
        if(Singleton<Boot>.Instance.GameStore.Enemy.Reference.Value.PlayerId.Equals(instanceId) == false)
        {
            return;
        }

        // On the first call, the span runs from the current position to the player's position.
        if (this.destination == null || this.origin == null)
        {
            this.origin = transform.position;

            var roomId = GameData.Instance.GamePlayerId;

            if(string.IsNullOrEmpty(roomId))
            {
                return;
            }

            var playerCharacterVisual = this.characters.Get(roomId);
            this.destination = playerCharacterVisual.transform.position;
        }

        // The offset shrinks as resistance rises: a span of 10 in x at resistance 0.25 gives 7.5,
        // and resistance 1 gives 0. It is always subtracted from x.
        // While destination still holds our last retreat point, the span keeps its earlier end.
        var spanEnd = this.destination == this.retreat ? this.retreatSpanEnd : this.destination.Value;
        var offset = Mathf.Abs((spanEnd.x - this.origin.Value.x) * (1.0f - resistance));

        // The retreat is measured from origin, not from the current position, so repeated calls do
        // not accumulate.
        var newDestination = this.origin.Value;
        newDestination.x -= offset;

        this.retreatSpanEnd = spanEnd;
        this.retreat = newDestination;
        this.destination = newDestination;

        this.characterVisual.ChangeState(CharacterState.BattleMove);
    }

    public bool IsAtTarget()
    {
        // A destroyed target tests false here, and the check then falls back to destination.
        if (target)
        {
            return Vector3.SqrMagnitude(target.position - transform.position) < stoppingDistanceSq;
        }
        // No destination at all counts as arrived.
        return destination == null || Vector3.SqrMagnitude(destination.Value - transform.position) < stoppingDistanceSq;
    }

    public void SetTarget(Transform targetTransform, System.Action reachedTargetCallback = null)
    {
        if (targetTransform != null)
        {
            if (agent.isActiveAndEnabled)
            {

                // The agent heads for the nearest NavMesh point, while destination keeps the raw
                // position; in BattleMove, Update follows the live target transform instead.
                NavMesh.SamplePosition(targetTransform.position, out var hit, 50.0f, NavMesh.AllAreas);
                if (hit.hit)
                {
                    agent.SetDestination(hit.position);
                }
            }
            destination = targetTransform.position;
        }
        else
        {
            // A null transform clears both target and destination, but the reached callback is
            // still replaced.
            destination = null;
        }

        this.reachedCallback = reachedTargetCallback;
        target = targetTransform;
    }

    public void SetTargetPosition(Vector3 targetPosition, System.Action reachedTargetCallback = null)
    {
        // Unlike SetTarget, the position goes to the agent unsampled and target is left unchanged;
        // a non-null target still takes precedence in Update and IsAtTarget.
        if (agent && agent.isActiveAndEnabled)
        {
            agent.SetDestination(targetPosition);
        }
        this.reachedCallback = reachedTargetCallback;
        destination = targetPosition;
    }

    public void Teleport(Vector3 position)
    {
        // Warp places the agent at the position without computing a path.
        this.agent.Warp(position);
    }
}
