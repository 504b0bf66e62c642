/*
 * Wraps the load-data request; Networking must be set before the call.
 */
using System;
using NetworkMessages;
using UniRx;

namespace Networking
{
    public class DatabaseService
    {
        public INetworking Networking { get; set; }

        public IObservable<IMessage> RequestLoadData()
        {
            return Networking.Send(new LoadDataRequest());
        }
    }
}
