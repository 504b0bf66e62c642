/*
 * Shows a tooltip with a character's name and description when the battle-character-tapped event
 * fires with that character's id, and places it over the character's visual. OnEnable
 * re-subscribes to the event, and OnDisable drops the subscription. The tutorial variant shows a
 * given message at the same spot with an empty header.
 */
using UniRx;
using UnityEngine;

public class ToolTipPlayer : ToolTip
{
    [SerializeField] private GameEventString gameEventBattleCharacterTapped;
    [SerializeField] private LocationType location;
    [SerializeField] private CharacterRuntimeDictionary characterRuntimeDictionary;

    private readonly CompositeDisposable subscriptions = new CompositeDisposable();

    private Plane plane = new Plane(-Vector3.forward, Vector3.zero);

    protected override void OnEnable()
    {
        base.OnEnable();

        // Clear, unlike Dispose, keeps the readonly container usable, so re-enabling replaces the
        // old handler instead of stacking a second one.
        subscriptions.Clear();
        var e = gameEventBattleCharacterTapped;
        // With no event assigned the tooltip only opens through direct calls.
        if (e == null)
        {
            return;
        }
        e.Event.AsObservable().Subscribe(ShowToolTipForPlayer).AddTo(subscriptions);
    }

    protected void OnDisable()
    {
        subscriptions.Clear();
    }

    public void ShowToolTipForPlayer(string playerId)
    {
        // Taps on the local player's own character are ignored.
        if (playerId == Boot.Instance.GameStore.Player.PlayerEntityId)
        {
            return;
        }

        var entity = PlayerEntityState.PlayerEntities[playerId];
        var playerObject = entity.PlayerObject;

        ShowText(playerObject.PlayerName, playerObject.PlayerDescription, "");

        SetToolTipPosition(playerId);
    }

    public void ShowFtueToolTip(string playerId, string message)
    {
        var entity = PlayerEntityState.PlayerEntities[playerId];
        var playerObject = entity.PlayerObject;

        // The empty header leaves only the tutorial message visible.
        ShowText(string.Empty, message, "");

        SetToolTipPosition(playerId);
    }

    private void SetToolTipPosition(string playerId)
    {
        var characterVisual = characterRuntimeDictionary.Get(playerId);
        // Projects from the World scene camera at the configured location on the character, unlike
        // the gem tooltip, which uses the battle camera. If the ray misses the plane, the tooltip
        // keeps its old position.
        Vector2 screenPos = Singleton<CameraManager>.Instance.GetCamera(GameStateManager.eScene.World).WorldToScreenPoint(characterVisual.GetPosition(location));
        Ray ray = Singleton<CameraManager>.Instance.UICamera.ScreenPointToRay(screenPos);
        if (plane.Raycast(ray, out var distance))
        {
            var point = ray.GetPoint(distance);
            SetTargetUIPosition(point);
        }
    }
}
