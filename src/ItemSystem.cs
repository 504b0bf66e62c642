using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Catalog of every item in the game, looked up by id, and the items and tag the game names.
/// </summary>
[CreateAssetMenu(menuName = "Systems/ItemSystem")]
public class ItemSystem : ScriptableObject
{
    [SerializeField]
    private List<ItemScriptableObject> itemsInGame = new List<ItemScriptableObject>();
    [SerializeField]
    private ItemScriptableObject xp;
    [SerializeField]
    private ItemScriptableObject key;
    [SerializeField]
    private ItemScriptableObject gem;
    /// <summary>
    /// Pet essence: paid for trait rolls and got from releasing pets.
    /// </summary>
    [SerializeField]
    private ItemScriptableObject softCurrency1;
    /// <summary>
    /// Gold, which pets eat to level up.
    /// </summary>
    [SerializeField]
    private ItemScriptableObject softCurrency2;
    [SerializeField]
    private ObjectTag petTag;

    private Dictionary<string, ItemScriptableObject> itemDictionary;

    public string XpId => xp.ItemId;
    public string KeyId => key.ItemId;
    public string GemId => gem.ItemId;
    public string SoftCurrency1Id => softCurrency1.ItemId;
    public string SoftCurrency2Id => softCurrency2.ItemId;
    public ObjectTag PetTag => petTag;
    public int TotalItemsAvailable => itemsInGame.Count;

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public ItemScriptableObject GetItem(string itemId)
    {
        if (itemDictionary == null)
        {
            itemDictionary = itemsInGame.ToDictionary(item => item.ItemId, item => item);
        }

        return itemDictionary.TryGetValue(itemId, out var item) ? item : null;
    }

    public CollectibleDataComponent GetCollectibleData(string itemId)
    {
        return GetItem(itemId)?.GetComponent<CollectibleDataComponent>();
    }
}
