/*
 * Wraps a CommandPlayback in a ScriptableObject that queues commands on lanes. Update advances
 * that playback, and DOTween's manually updated tweens, by the frame's delta time.
 */
using UnityEngine;
using DG.Tweening;

[CreateAssetMenu(menuName = "Systems/VisualSystem")]
public class VisualSystem : ScriptableObject {

    readonly CommandPlayback playback = new CommandPlayback();

    public void AddBlocking(CommandLibrary.CommandDelegate command, CommandPlayback.Lane executingLane, CommandPlayback.Lane blockingLane) {
        playback.AddBlocking(command, executingLane, blockingLane);
    }

    public void AddNonBlocking(CommandLibrary.CommandDelegate command, CommandPlayback.Lane executingLane = CommandPlayback.Lane.Any) {
        // Non-blocking means the command is queued through AddBlocking with a blocking lane of
        // None; the executing lane defaults to Any.
        playback.AddBlocking(command, executingLane, CommandPlayback.Lane.None);
    }

    public void Join(CommandLibrary.CommandDelegate command, CommandPlayback.Lane executingLane) {
        playback.Join(command, executingLane);
    }

    public void Update() {
        playback.Update(Time.deltaTime);
        // ManualUpdate affects only tweens set to the manual update type, and both delta arguments
        // use the same frame time.
        DOTween.ManualUpdate(Time.deltaTime, Time.deltaTime);
    }

    public bool IsLaneDone(CommandPlayback.Lane lane) {
        return playback.IsLaneDone(lane);
    }

    public bool IsDone() {
        return playback.IsDone();
    }

    public void Clear() {
        playback.Clear();
    }
}
