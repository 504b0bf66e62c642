/*
 * Announces its own GameObject for spawning and despawning a teleport icon. While enabled, a
 * return-to-world event spawns the icon and a battle start despawns it. Disabling despawns the
 * icon and drops both subscriptions.
 */
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

[System.Serializable]
public class Teleporter : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    SceneReference nextZone;

    [NotNull]
    [SerializeField]
    GameEvent gameEventReturnToWorld;

    [NotNull]
    [SerializeField]
    GameEventInt gameEventBattleStart;

    [NotNull]
    [SerializeField]
    GameEventGameObject gameEventTeleporterIconSpawn;

    [NotNull]
    [SerializeField]
    GameEventGameObject gameEventTeleporterIconDespawn;

    /// <summary>
    /// The scene path of the next zone, which TeleportIcon passes to its teleport callback.
    /// </summary>
    public string ZoneName => nextZone.ScenePath;

    CompositeDisposable disposables = new CompositeDisposable();

    void OnEnable()
    {
        // Clearing first avoids duplicate subscriptions when the object is enabled more than once.
        disposables.Clear();
        // Wait until window is ready to spawn
        gameEventReturnToWorld.Event
            .AsObservable()
            .Subscribe(_ => gameEventTeleporterIconSpawn.Raise(gameObject))
            .AddTo(disposables);
        
        // Remove teleporter icon on battle start
        gameEventBattleStart.Event.AsObservable()
            .Subscribe(_ => gameEventTeleporterIconDespawn.Raise(gameObject))
            .AddTo(disposables);
    }

    void OnDisable()
    {
        gameEventTeleporterIconDespawn.Raise(gameObject);
        disposables.Clear();
    }
}
