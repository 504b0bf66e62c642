/*
 * Send takes any payload object and returns an observable of IMessage values.
 */
using System;
using NetworkMessages;

namespace Networking
{
    public interface INetworking
    {
        IObservable<IMessage> Send(object payload);
    }
}
