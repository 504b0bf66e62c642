using UnityEngine;

/// <summary>
/// A shop tab: the tag its items carry and the name it shows.
/// </summary>
[System.Serializable]
public class ShopCategoryEntry
{
    [SerializeField]
    private ObjectTag tag;
    [SerializeField]
    private string name;

    public ObjectTag Tag => tag;
    public string Name => name;
}
