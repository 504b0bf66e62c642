using System;
using NetworkMessages;
using UniRx;

namespace PuzzleMMOServer
{
    [Serializable]
    public class PlayerTable
    {
        public const string SaveKey = "PlayerDB";
        
        public PlayerData PlayerData;

        /// <summary>
        /// Fills in missing PlayerData and stamps login times as Windows file-time ticks. A
        /// FirstLogin below zero becomes now. A zero is copied from the stored LastLogin, which is
        /// why this runs before LastLogin is overwritten.
        /// </summary>
        public static IObservable<PlayerTable> Load(PlayerData startingPlayerData)
        {
            var playerTable = Database.PlayerSaveGame.WorldInfo.Convert();
            
            //data could be null in case when this is the first time we are saving the data. 
            //hence we initialise the user and set it to initial starting data
            
            if (playerTable.PlayerData == null) playerTable.PlayerData = startingPlayerData;
            
            // Still null only when startingPlayerData was also null.
            if (playerTable.PlayerData != null)
            {
                if (playerTable.PlayerData.FirstLogin < 0)
                    playerTable.PlayerData.FirstLogin = DateTime.UtcNow.ToFileTimeUtc();
                else if (playerTable.PlayerData.FirstLogin == 0)
                    playerTable.PlayerData.FirstLogin = playerTable.PlayerData.LastLogin;

                playerTable.PlayerData.LastLogin = DateTime.UtcNow.ToFileTimeUtc();
            }

            return Observable.Return(playerTable);
        }
        
        public IObservable<Unit> Save()
        {
            // Stamped before Convert so the stored copy includes the logout time.
            PlayerData.LastLogout = DateTime.UtcNow.ToFileTimeUtc();
            Database.PlayerSaveGame.WorldInfo = this.Convert();
            return Observable.ReturnUnit();
        }
    }
}
