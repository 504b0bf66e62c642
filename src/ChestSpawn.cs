/*
 * World object for one pooled chest. SetChest binds a chest to it, picks the material by rarity
 * and registers the chest with the collection. It raises onChestSpawned on each enable, and
 * onChestCollected when the collection reports removal of its own chest. A tap on an unlocked
 * chest with a key raises the tapped-chest event; without a key it prompts for one and retries
 * after a purchase. GetPosition gives ground, centre or top points from the collider.
 */
using System;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class ChestSpawn : MonoBehaviour, IVolume, ITappable
{
    [NotNull] [SerializeField] ChestCollection chestCollection;
    [NotNull] [SerializeField] ItemCollection itemCollection;
    [NotNull] [SerializeField] GameEventChest gameEventTappedChest;
    [NotNull] [SerializeField] GameEventInsufficientItem gameEventInsufficientItem;
    [NotNull] [SerializeField] GameEvent gameEventPurchasedInsufficientItem;
    [NotNull] [SerializeField] ErrorMessage insufficientErrorMessage;
    [NotNull] [SerializeField] ItemScriptableObject fromItem;
    [NotNull] [SerializeField] ItemScriptableObject toItem;

    [Header("Chest look")] [NotNull] [SerializeField]
    MeshRenderer topMeshRenderer;

    [NotNull] [SerializeField] MeshRenderer bottomMeshRenderer;
    [NotNull] [SerializeField] Material normalChestMaterial;
    [NotNull] [SerializeField] Material rareChestMaterial;


    [SerializeField] private UnityEvent onChestCollected = new UnityEvent();

    [SerializeField] private UnityEvent onChestSpawned = new UnityEvent();

    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
    private IDisposable purchasedInsufficientDisposable;

    public string ZoneId => chest.ZoneId;

    private Collider chestSpawnCollider;
    private Chest chest;

    private void Awake()
    {
        // Cached once. It may be null, and GetPosition then falls back to zero.
        chestSpawnCollider = GetComponent<Collider>();
    }

    /// <summary>
    /// Runs on every reuse from the pool, so old subscriptions are cleared before subscribing
    /// again.
    /// </summary>
    private void OnEnable()
    {
        onChestSpawned.Invoke();
        compositeDisposable.Clear();
        chestCollection.OnChestRemoved.AsObservable().Subscribe(spawnedChest =>
        {
            // Compares against the chest's back-reference, so only the spawn bound to the removed
            // chest reacts.
            if (this == spawnedChest.ChestSpawn)
            {
                onChestCollected.Invoke();
            }
        }).AddTo(compositeDisposable);
    }

    private void OnDisable()
    {
        compositeDisposable.Clear();
        purchasedInsufficientDisposable?.Dispose();
    }

    /// <summary>
    /// Center and Head need a collider and return Vector3.zero without one. Example: bounds centre
    /// (0,1,0) with extents.y 0.5 gives Head (0,1.5,0).
    /// </summary>
    public Vector3 GetPosition(LocationType locationType = LocationType.Ground)
    {
        Vector3 position = Vector3.zero;

        switch (locationType)
        {
            case LocationType.Ground:
                position = transform.position;
                break;
            case LocationType.Center:
                if (null != chestSpawnCollider)
                {
                    position = chestSpawnCollider.bounds.center;
                }

                break;
            case LocationType.Head:
                if (null != chestSpawnCollider)
                {
                    position = chestSpawnCollider.bounds.center + Vector3.up * chestSpawnCollider.bounds.extents.y;
                }

                break;
        }

        return position;
    }

    /// <summary>
    /// The back-reference lets saving, icons and the collection reach this object. Add raises
    /// OnChestAdded, so rebinding a chest also refreshes its icon.
    /// </summary>
    public void SetChest(Chest chest)
    {
        this.chest = chest;
        this.chest.ChestSpawn = this;
        chestCollection.Add(chest);

        // update visuals
        topMeshRenderer.material = chest.IsNormal ? normalChestMaterial : rareChestMaterial;
        bottomMeshRenderer.material = chest.IsNormal ? normalChestMaterial : rareChestMaterial;
    }

    /// <summary>
    /// Taps are ignored when no chest is bound or the chest is locked. Without a key, one retry
    /// subscription reruns Tap on each purchase event until OnDisable or the next failed tap.
    /// </summary>
    public void Tap()
    {
        if (chest == null) return;
        if (chest.PlayerObject != null) return;
        
        if (itemCollection.HasEnough(Boot.Instance.ItemSystem.KeyId, 1))
        {
            gameEventTappedChest.Raise(chest);
            return;
        }

        gameEventInsufficientItem.Raise(insufficientErrorMessage, fromItem, toItem, 1);
        purchasedInsufficientDisposable?.Dispose();
        purchasedInsufficientDisposable =
            gameEventPurchasedInsufficientItem.Event.AsObservable().Subscribe((_) => { Tap(); });
    }
}
