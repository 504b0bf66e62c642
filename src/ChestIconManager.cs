/*
 * Keeps one pooled icon per chest by listening to the chest collection's add and remove events. A
 * tap on an unlocked chest's icon is raised as the tapped-chest game event. Icons go back to the
 * pool when their chest is removed.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

public class ChestIconManager : MonoBehaviour
{
    [NotNull] [SerializeField] private ChestIcon iconPrefab;
    [NotNull] [SerializeField] private ChestCollection chestCollection;
    [NotNull] [SerializeField] private GameEventChest gameEventTappedChest;

    /// <summary>
    /// Keyed by chest instance. A second add event for the same chest, such as after unlocking,
    /// reuses the icon and rebinds it.
    /// </summary>
    private readonly Dictionary<Chest, ChestIcon> chestToIcon = new Dictionary<Chest, ChestIcon>();
    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
    /// <summary>
    /// Set only when a new icon is created, and cleared on disable.
    /// </summary>
    private ChestIcon lastAddedChestIcon;

    private void OnEnable()
    {
        // Clearing first stops duplicate subscriptions when the component is enabled again.
        compositeDisposable?.Clear();

        chestCollection.OnChestAdded.AsObservable().Subscribe(OnSpawnedChest).AddTo(compositeDisposable);
        chestCollection.OnChestRemoved.AsObservable().Subscribe(OnDespawnedChest).AddTo(compositeDisposable);
    }

    private void OnDisable()
    {
        compositeDisposable.Clear();
        lastAddedChestIcon = null;
    }

    private void OnSpawnedChest(Chest chest)
    {
        if (!chestToIcon.TryGetValue(chest, out var chestIcon))
        {
            // New icons are taken from the pool and parented under this object.
            chestIcon = PoolManager.Spawn(iconPrefab.transform, Vector3.zero, Quaternion.identity, transform)
                .GetComponent<ChestIcon>();
            chestToIcon.Add(chest, chestIcon);
            lastAddedChestIcon = chestIcon;
        }

        // chest with guardians can only be claimed after defeating the guardians
        if (chest.PlayerObject)
        {
            chestIcon.SetChest(chest);
            return;
        }

        chestIcon.SetChest(chest, OnChestCollected);
    }

    private void OnChestCollected(Chest chest)
    {
        gameEventTappedChest.Raise(chest);
    }

    /// <summary>
    /// Chests with no icon are ignored.
    /// </summary>
    private void OnDespawnedChest(Chest chest)
    {
        if (chestToIcon.TryGetValue(chest, out var chestIcon))
        {
            PoolManager.Despawn(chestIcon.transform);
            chestToIcon.Remove(chest);
        }
    }

    /// <summary>
    /// Shows or hides every tracked icon without changing the mapping.
    /// </summary>
    public void ToggleAll(bool isShow)
    {
        foreach (var pair in chestToIcon)
        {
            pair.Value.gameObject.SetActive(isShow);
        }
    }

    /// <summary>
    /// Uses the icon most recently created by OnSpawnedChest, which must carry an FtueButton. It
    /// does nothing after OnDisable until another icon is created.
    /// </summary>
    public void ShowPromptForLastUnlockedChest()
    {
        if (lastAddedChestIcon!=null)
        {
            lastAddedChestIcon.GetComponent<FtueButton>().ShowPrompt();
        }
    }
}
