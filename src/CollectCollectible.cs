/*
 * Turns a tapped-collectible event into a collect request to the game server. When the server
 * reports success, it removes the collectible locally, refreshes items and shows a pickup
 * notification.
 */
using JetBrains.Annotations;
using Networking;
using NetworkMessages;
using UniRx;
using UnityEngine;

public class CollectCollectible : MonoBehaviour
{
    [SerializeField, NotNull] private SpawnedCollectibles spawnedCollectibles;
    [SerializeField, NotNull] private GameEventCollectible gameEventTappedCollectible;
    [SerializeField, NotNull] private ItemCollection itemCollection;
    [SerializeField, NotNull] private UnlockableCollection unlockableInventoryCollection;

    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
    /// <summary>
    /// Fixed zone id sent with every collect request.
    /// </summary>
    private const int ZoneId = 1;

    private void OnEnable()
    {
        // Clears any earlier subscription so re-enabling does not send duplicate requests per tap.
        compositeDisposable.Clear();
        gameEventTappedCollectible.Event.AsObservable().Subscribe(OnCollectCollectible).AddTo(compositeDisposable);
    }

    private void OnDisable()
    {
        compositeDisposable.Clear();
    }

    private void OnCollectCollectible(Collectible collectedCollectible)
    {
        // Local state changes only when the server reports ErrorCode.Success. On an error the
        // collectible stays.
        GameServer.GetPlayerService().RequestCollectCollectible(ZoneId, collectedCollectible.CollectibleId).Subscribe(response =>
        {
            if (response.ErrorCode==ErrorCode.Success)
            {
                spawnedCollectibles.Remove(collectedCollectible);
                itemCollection.Refresh();

                // The collectible id also serves as the item id. If no item matches, no
                // notification is shown, though the collectible is already removed.
                var item = itemCollection.FindItem(collectedCollectible.CollectibleId);

                if (item != null)
                {
                    Dispatcher.Dispatch(Boot.Instance.GameStore.notificationSimulationState, new NotificationItemCollect
                    {
                        ItemObject = item.ItemObject,
                        Amount = 1
                    });
                }
            }
        });
    }
}
