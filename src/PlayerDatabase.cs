/*
 * Saves and loads the player's persistent record through the game server's player service. Saving
 * gathers level, progression points, the character's world position, the current zone and the
 * stored login times, and sends them as PlayerData. Loading builds a new player entity from the
 * default player object with the received level, position and progression points, and sets it on
 * the player reference. It also restores the login times and zone. Both methods return observables
 * that continue to a Unit after the server reply.
 */
using System;
using System.IO;
using JetBrains.Annotations;
using Networking;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using NetworkMessages;

[CreateAssetMenu(menuName="Player/PlayerDatabase")]
public class PlayerDatabase : ScriptableObject {
    [SerializeField] [NotNull] private PlayerReference playerReference;
    [SerializeField] [NotNull] private ResourceObject gold;
    [SerializeField] [NotNull] private ResourceObject petFood;
    [SerializeField] [NotNull] private PlayerObject defaultPlayerObject;
    [SerializeField] [NotNull] private ResourceObject evolve;
    [SerializeField] private CharacterRuntimeDictionary characters;
    [SerializeField] [NotNull] private SceneReference startingZone;

    private long lastLogin;
    private long lastLogout;
    public long LastLogin => lastLogin;
    public long LastLogout => lastLogout;
    public long FirstLogin { get; private set; }
    public string CurrentZone => currentZone;

    string currentZone = string.Empty;

    public IObservable<Unit> SaveDatabase() {
        // Needs a loaded reference, since PlayerId is read from its current value.
        var player = characters.Get(playerReference.Reference.Value.PlayerId);
        Vector3 position = Vector3.zero;
        // When no character is registered for the player, the origin is saved as the position.
        if(player != null) {
            position = player.transform.position;
        }

        // The zone is read from GameStateManager at save time and also cached for CurrentZone.
        currentZone = Singleton<GameStateManager>.Instance.CurrentZone;
        var playerData = new PlayerData {
            Level = playerReference.Level,
            Xp = playerReference.Reference.Value.ProgressionPoints,
            Position = position,
            LastLogin = lastLogin,
            LastLogout = lastLogout,
            FirstLogin = FirstLogin,
            CurrentZoneName = currentZone,
        };

        return GameServer.GetPlayerService().RequestPlayerSaveData(playerData).ContinueWith(_ => {
            return Observable.ReturnUnit();
        });
    }

    public IObservable<Unit> LoadDatabase() {
        return GameServer.GetPlayerService().RequestPlayerData().ContinueWith(message => {
            // The payload is cast to PlayerDataResponse, and any other payload type throws
            // InvalidCastException.
            var payload = (PlayerDataResponse) message.Payload;
            var player = PlayerEntityFactory.CreatePlayerEntity(
                    defaultPlayerObject,
                    payload.PlayerData.Level,
                    false,
                    1f
            );

            player.SpawnPosition = payload.PlayerData.Position;
            player.ProgressionPoints = payload.PlayerData.Xp;
            // SpawnPosition and ProgressionPoints are set before SetReference, so the entity is
            // complete when the reference receives it.
            playerReference.SetReference(player);

            lastLogin = payload.PlayerData.LastLogin;
            lastLogout = payload.PlayerData.LastLogout;
            FirstLogin = payload.PlayerData.FirstLogin;

            currentZone = payload.PlayerData.CurrentZoneName;
            // An empty or null zone name falls back to the starting zone's scene file name without
            // extension. For example, a path ending in Start.unity gives Start.
            if(String.IsNullOrEmpty(currentZone)) {
                currentZone = Path.GetFileNameWithoutExtension(startingZone.ScenePath);
            }

            return Observable.ReturnUnit();
        });
    }
}
