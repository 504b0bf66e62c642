using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// One item of the game: its id, texts, icon, tags and the components that give it behaviour.
/// </summary>
[CreateAssetMenu(menuName = "Item/Item")]
public class ItemScriptableObject : SerializedScriptableObject
{
    [SerializeField, HideInInspector]
    private string itemId;
    [SerializeField]
    private string itemName;
    [SerializeField, TextArea]
    private string itemDescription;
    [SerializeField]
    private Sprite icon;
    [SerializeField]
    private PlayerObject playerObject;
    [SerializeField]
    private List<ObjectTag> tags = new List<ObjectTag>();
    [SerializeField]
    private List<BaseItemComponentScriptable> components = new List<BaseItemComponentScriptable>();

    public string ItemId => itemId;
    public string ItemName => itemName;
    public string ItemDescription => itemDescription;
    public Sprite Icon => icon;
    /// <summary>
    /// The pet that a pet item stands for; null for other items.
    /// </summary>
    public PlayerObject PlayerObject => playerObject;

    private void OnEnable()
    {
        foreach (var component in components)
        {
            component.Initialize(this);
        }
    }

    /// <summary>
    /// The first component of type T, or null when the item has none.
    /// </summary>
    public T GetComponent<T>() where T : BaseItemComponentScriptable
    {
        return components.OfType<T>().FirstOrDefault();
    }

    public bool ContainsTag(ObjectTag tag) => tags.Contains(tag);

    public bool ContainsTag(List<ObjectTag> tagList) => tags.Intersect(tagList).Any();

    /// <summary>
    /// The item's first tag, which is its shop category.
    /// </summary>
    public ObjectTag GetTag() => tags.FirstOrDefault();
}
