/*
 * Screen icon for one chest that follows the chest's world object and collects the chest when
 * tapped. A locked chest shows the locked sprite, and its button only raises the guardian error.
 * An unlocked chest checks for a key and calls the collect callback. Without a key it prompts the
 * player to obtain one and retries when a purchase event arrives.
 */
using System;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ChestIcon : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private FollowTransform followTransform;
    [NotNull] [SerializeField] private Image iconImage;
    [NotNull] [SerializeField] private Sprite defaultIcon;
    [NotNull] [SerializeField] private Sprite lockedIcon;
    [NotNull] [SerializeField] private ItemCollection itemCollection;
    [NotNull] [SerializeField] GameEventInsufficientItem gameEventInsufficientItem;
    [NotNull] [SerializeField] GameEvent gameEventPurchasedInsufficientItem;
    [NotNull] [SerializeField] GameEventErrorMessage gameEventErrorMessage;
    [NotNull] [SerializeField] ErrorMessage insufficientErrorMessage;
    [NotNull] [SerializeField] ErrorMessage guardianNotDefeatedErrorMessage;
    [NotNull] [SerializeField] ItemScriptableObject fromItem;
    [NotNull] [SerializeField] ItemScriptableObject toItem;

    private Chest chest;
    private Action<Chest> onCollected;
    private IDisposable purchasedInsufficientDisposable;

    /// <summary>
    /// May be called again on the same icon, so old button listeners are removed first. A chest
    /// with a PlayerObject counts as locked.
    /// </summary>
    public void SetChest(Chest chest, Action<Chest> onCollected = null)
    {
        this.chest = chest;
        this.onCollected = onCollected;

        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            if (chest.PlayerObject == null)
            {
                button.onClick.AddListener(OnCollectChest);
            }
            else
            {
                button.onClick.AddListener(() => { gameEventErrorMessage.Raise(guardianNotDefeatedErrorMessage); });
            }
        }

        if (followTransform != null)
        {
            followTransform.Target = chest.ChestSpawn.transform;
        }

        chest.IconTransform = transform;

        iconImage.sprite = chest.PlayerObject == null ? defaultIcon : lockedIcon;
    }

    /// <summary>
    /// Drops any pending retry so purchase events no longer reach a disabled icon.
    /// </summary>
    private void OnDisable()
    {
        purchasedInsufficientDisposable?.Dispose();
    }

    /// <summary>
    /// Needs one key item. Without it, the insufficient-item prompt offers fromItem for toItem with
    /// an amount of 1.
    /// </summary>
    private void OnCollectChest()
    {
        if (itemCollection.HasEnough(Boot.Instance.ItemSystem.KeyId, 1))
        {
            onCollected?.Invoke(chest);
            return;
        }
        
        gameEventInsufficientItem.Raise(insufficientErrorMessage, fromItem, toItem, 1);
        // Only one retry subscription is kept. It stays until the next failed attempt or
        // OnDisable, so each later purchase event reruns this check.
        purchasedInsufficientDisposable?.Dispose();
        purchasedInsufficientDisposable =
            gameEventPurchasedInsufficientItem.Event.AsObservable().Subscribe((_) => { OnCollectChest(); });
    }
}
