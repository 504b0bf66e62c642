/*
 * Plays the end-of-battle sequence for a win or a loss. It switches the game state to UI, shows
 * the popup and points the camera at the player character. It then queues the matching timeline,
 * followed by a callback that resets it, raises the return-to-world event and restores the world
 * camera. Pet capture battles skip all of this. The queue advances only from Update, so the
 * sequence moves forward only while this component is enabled.
 */
using CommandLibrary;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Playables;

public class BattleResultsUI : MonoBehaviour
{
    private readonly CommandQueue queue = new CommandQueue();

    [NotNull]
    [SerializeField]
    private UIPopup popup;

    [NotNull]
    [SerializeField]
    private PlayableDirector victoryDirector;

    [NotNull]
    [SerializeField]
    private PlayableDirector defeatDirector;

    [NotNull]
    [SerializeField]
    private GameEvent gameEventReturnToWorld;

    /// <summary>
    /// Not marked NotNull; victory raises it only when it is assigned.
    /// </summary>
    [SerializeField]
    private GameEvent gameEventRespawnAfterVictory;

    public void ShowVictory()
    {
        if (Singleton<GameStateManager>.Instance.Battle == BattleType.PetCapture)
            return;

        Singleton<GameStateManager>.Instance.ChangeUIState();
        this.popup.Show();

        Singleton<CameraManager>.Instance.OnPostBattleCharacterCamera();
        Singleton<Boot>.Instance.GameStore.characters
            .Get(Singleton<Boot>.Instance.GameStore.Player.PlayerEntityId).FaceCamera();

        // The timeline command goes into the queue ahead of the callback, so the reset and the
        // return to the world follow it.
        this.queue.Enqueue(
            Commands.DOTimeline(this.victoryDirector),
            Commands.Do(() =>
            {
                this.victoryDirector.Reset();
                this.gameEventRespawnAfterVictory?.Raise();
                this.gameEventReturnToWorld.Raise();
                Singleton<CameraManager>.Instance.OnWorldCamera();
            })
        );
    }

    public void ShowDefeat()
    {
        if (Singleton<GameStateManager>.Instance.Battle == BattleType.PetCapture)
            return;

        Singleton<GameStateManager>.Instance.ChangeUIState();
        this.popup.Show();

        Singleton<Boot>.Instance.GameStore.characters
            .Get(Singleton<Boot>.Instance.GameStore.Player.PlayerEntityId).FaceCamera();
        Singleton<CameraManager>.Instance.OnPostBattleCharacterCamera();

        this.queue.Enqueue(
            Commands.DOTimeline(this.defeatDirector),
            Commands.Do(() =>
            {
                this.defeatDirector.Reset();
                this.gameEventReturnToWorld.Raise();
                Singleton<CameraManager>.Instance.OnWorldCamera();
            })
        );
    }

    /// <summary>
    /// Feeds frame time to the queue; without this the queued timeline and callback never run.
    /// </summary>
    private void Update()
    {
        this.queue.Update(Time.deltaTime);
    }
}
