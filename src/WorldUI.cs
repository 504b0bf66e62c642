/*
 * Turns touches on the world into player movement and object taps. On touch-down, the screen point
 * is raycast against the layer mask and the move event is raised with the hit point. On touch-up,
 * either the picked object is tapped or, on empty ground, a move marker effect is spawned and the
 * move event is raised again. Both handlers are subscribed only while the component is enabled.
 * OnPlayerMovementState and ClearMove show and hide the move target object.
 */
using HedgehogTeam.EasyTouch;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.AI;


public class WorldUI : MonoBehaviour
{
    private bool enableInput = true;
    [SerializeField] [NotNull] private CharacterRuntimeDictionary characters;
    [SerializeField] [NotNull] private GameEventVector3 gameEventMovePlayerToPosition;
    [SerializeField] [NotNull] private GameObject moveTarget;

    [SerializeField] private LayerMask mask;

    private void OnDisable()
    {
        EasyTouch.On_TouchDown -= OnTouchDown;
        EasyTouch.On_TouchUp -= OnTouchUp;
    }

    private void OnEnable()
    {
        EasyTouch.On_TouchDown += OnTouchDown;
        EasyTouch.On_TouchUp += OnTouchUp;
    }

    public void EnableInput()
    {
        enableInput = true;
    }

    public void DisableInput()
    {
        enableInput = false;
    }

    private void OnTouchUp(Gesture gesture)
    {
        var canHandle = Singleton<GameStateManager>.Instance.IsInWorld
                        && Singleton<CameraManager>.Instance.AllowWorldInput
                        && enableInput;

        // A finger over UI stops handling only when canHandle is true. When input is disallowed, a
        // picked object is still tapped through the else branch.
        if (canHandle && EasyTouch.IsFingerOverUIElement(gesture.fingerIndex))
        {
            return;
        }

        var tappedGameObject = GetCurrentPickedGameObject(gesture);

        if (canHandle && null == tappedGameObject)
        {
            var player = characters.Get(GameData.Instance.GamePlayerId);

            if (!player)
            {
                return;
            }

            // Moving requires an active NavMeshAgent on the local player; without one, an
            // empty-ground tap does nothing.
            var agent = player.GetComponent<NavMeshAgent>();

            if (null == agent || !agent.isActiveAndEnabled)
            {
                return;
            }

            var worldPosition = GetWorldPosition(gesture.position);

            if (worldPosition.HasValue)
            {
                // The marker is spawned only on touch-up; touch-down raises the move event without
                // it.
                SpawnMovementFX(worldPosition.Value);

                gameEventMovePlayerToPosition.Raise(worldPosition.Value);
                
                return;
            }
        }
        else if (null != tappedGameObject)
        {
            var tapInterface = tappedGameObject.GetComponentInChildren<ITappable>();
            tapInterface?.Tap();
        }
    }

    private void OnTouchDown(Gesture gesture)
    {
        if (!Singleton<GameStateManager>.Instance.IsInWorld
            || !Singleton<CameraManager>.Instance.AllowWorldInput
            || !enableInput
        )
        {
            return;
        }

        if (EasyTouch.IsFingerOverUIElement(gesture.fingerIndex))
        {
            return;
        }

        var worldPosition = GetWorldPosition(gesture.position);
        if (worldPosition.HasValue)
        {
            gameEventMovePlayerToPosition.Raise(worldPosition.Value);
        }
    }

    private GameObject GetCurrentPickedGameObject(Gesture gesture)
    {
        var gObject = gesture.GetCurrentPickedObject(false);

        if (null == gObject)
        {
            return null;
        }

        // Redirects the pick to the object that owns the collider's rigidbody. This lets a tap on
        // a child collider reach the body's object, where ITappable is searched in its children.
        var pickedCollider = gObject.GetComponent<Collider>();

        if (null != pickedCollider)
        {
            var body = pickedCollider.attachedRigidbody;

            if (null != body)
            {
                gObject = body.gameObject;
            }
        }

        return gObject;
    }

    private Vector3? GetWorldPosition(Vector2 gesturePosition)
    {
        if (Singleton<CameraManager>.Instance.ActiveCamera != null)
        {
            var ray = Singleton<CameraManager>.Instance.ActiveCamera.ScreenPointToRay(gesturePosition);
            // The ray is limited to 1000 units and the layer mask. The method returns null when
            // there is no active camera or nothing is hit.
            if (Physics.Raycast(ray, out var raycastHit, 1000, mask))
            {
                return ray.GetPoint(raycastHit.distance);
            }
        }

        return null;
    }

    private void SpawnMovementFX(Vector3 position)
    {
        // The marker is spawned from the pool by name, with no rotation.
        PoolManager.SpawnInPool("move_to", position, Quaternion.identity);
    }

    public void ClearMove()
    {
        moveTarget.SetActive(false);
    }

    //Callbacks
    public void OnPlayerMovementState(Vector3 position)
    {
        // The marker is activated before it is moved to the reported position.
        moveTarget.SetActive(true);
        moveTarget.transform.position = position;
    }
}
