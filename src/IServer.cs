/*
 * Messages come in through ReceiveMessage and go out on the OnMessageSent subject, which callers
 * subscribe to.
 */
using NetworkMessages;
using UniRx;
using UnityEngine;

public interface IServer
{
    Subject<IMessage> OnMessageSent { get; set; }
    void ReceiveMessage(IMessage message);
}
