using System;
using NetworkMessages;

namespace Networking
{
    public interface INetworking
    {
        IObservable<IMessage> OnMessageReceived { get; }

        IObservable<IMessage> Send(object payload);
    }
}
