/*
 * Handles server messages: a LoadDataRequest runs Database.Load, and once that emits, it sends an
 * empty LoadDataResponse with Success under the request's correlation id.
 */
using NetworkMessages;
using UniRx;

namespace PuzzleMMOServer
{
    /// <summary>
    /// Answers LoadDataRequest once the Database has loaded the save.
    /// </summary>
    public class DatabaseServer : IServer
    {
        public Subject<IMessage> OnMessageSent { get; set; } = new Subject<IMessage>();

        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

        public void ReceiveMessage(IMessage message)
        {
            // Payloads of any other type are ignored.
            if (message.Payload is LoadDataRequest)
            {
                Singleton<Boot>.Instance.Database.Load().Subscribe(_ =>
                {
                    // The reply sits only in the OnNext handler, so a failed load sends nothing
                    // back.
                    OnMessageSent.OnNext(new NetworkMessage(message.CorrelationId, new LoadDataResponse(), ErrorCode.Success));
                }).AddTo(compositeDisposable);
            }
        }
    }
}
