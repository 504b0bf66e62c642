/*
 * Completes when an item is unlocked in the inventory collection: either any item, when none is
 * set, or the one configured item. On success it also raises a world-dialog event that shows the
 * localized description for the player. It then stops listening.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;

public class FtueConditionItemCollected : BaseFtueConditionScriptable
{
    [SerializeField] private ItemScriptableObject item;
    [NotNull] [SerializeField] private UnlockableCollection inventoryUnlockables;
    [NotNull] [SerializeField] private GameEventStringString gameEventFtueDisplayWorldDialog;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

    private IDisposable subscription;

    private System.Collections.Generic.List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);
        subscription?.Dispose();
        // Each call to Initialize replaces the earlier subscription rather than adding a second
        // one.
        subscription = inventoryUnlockables.OnItemUnlocked.AsObservable().Subscribe(OnFirstTimeAdded);
    }

    private void OnFirstTimeAdded(string itemId)
    {
        // Uses Unity's object truth test, so when an item is assigned, unlocks of every other item
        // id are ignored.
        if (item && item.ItemId != itemId) return;

        // With no item set, any unlock succeeds. Otherwise UnlockFirstTime(itemId) must return
        // true.
        if (item == null || inventoryUnlockables.UnlockFirstTime(itemId))
        {
            OnSuccess();
            // Sends the player's entity id along with the localized description text to the
            // world-dialog event.
            gameEventFtueDisplayWorldDialog.Raise(Singleton<Boot>.Instance.GameStore.Player.PlayerEntityId, Description);
            subscription?.Dispose();
        }
    }

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }
}
