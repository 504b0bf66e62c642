/*
 * Static entry point holding one PlayerService and one DatabaseService, each with its own
 * Networking over its own server object.
 */
using System;
using PuzzleMMOServer;
using UniRx;

namespace Networking
{
    public class GameServer
    {
        public static GameServer Instance { get; private set; }

        private static PlayerService playerService = new PlayerService
        {
            Networking = new Networking(new PlayerServer())
        };

        private static DatabaseService databaseService = new DatabaseService
        {
            Networking = new Networking(new DatabaseServer())
        };

        /// <summary>
        /// Completes with a single Unit once the load-data reply arrives. The reply's content is
        /// discarded, and timeouts or errors pass through to the subscriber.
        /// </summary>
        public static IObservable<Unit> LoginRequest()
        {
            return databaseService.RequestLoadData().ContinueWith(_=>
            {
                return Observable.ReturnUnit();
            });
        }

        public static PlayerService GetPlayerService()
        {
            return playerService;
        }
    }
}
