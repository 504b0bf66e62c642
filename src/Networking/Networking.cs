/*
 * Request/reply transport over an IServer. Every message the server emits is fed into
 * serverMessageEvent, and Send picks out its own reply there by a fresh GUID correlation id.
 */
using System;
using NetworkMessages;
using UniRx;
using UnityEngine;

namespace Networking
{
    public class Networking : INetworking, IDisposable
    {
        private readonly IServer server;

        private const int TimeoutInSeconds = 10;

        private readonly Subject<IMessage> serverMessageEvent = new Subject<IMessage>();

        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

        public IObservable<IMessage> OnMessageReceived { get; } = new Subject<IMessage>();

        public Networking(IServer server)
        {
            this.server = server;

            // The subscription is kept in compositeDisposable so that Dispose ends it.
            this.server.OnMessageSent.AsObservable().Subscribe(message =>
            {
                serverMessageEvent.OnNext(message);
            }).AddTo(compositeDisposable);
        }

        /// <summary>
        /// Returns a cold observable: the request goes out only on subscription, and each
        /// subscription sends the same message with the same correlation id again.
        /// </summary>
        public IObservable<IMessage> Send(object payload)
        {
            IMessage message = new NetworkMessage(Guid.NewGuid().ToString(), payload);
            return Observable.Create<IMessage>(observer =>
            {
                // The reply is subscribed to before sending so that a server answering
                // synchronously is still heard. If no reply comes within ten seconds, a
                // TimeoutException is logged with the payload type and passed on.
                serverMessageEvent.First(serverMessage =>
                    message.CorrelationId == serverMessage.CorrelationId
                ).Timeout(TimeSpan.FromSeconds(TimeoutInSeconds)).DoOnError(err =>
                {
                    Debug.Log($"{err.Message} {payload.GetType()}");
                }).Subscribe(observer.OnNext, observer.OnError, observer.OnCompleted);
                server.ReceiveMessage(message);
                return Disposable.Empty;
            });
        }

        public void Dispose()
        {
            this.compositeDisposable.Dispose();
            this.serverMessageEvent?.Dispose();
        }
    }
}
