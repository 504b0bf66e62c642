using UnityEngine;

/// <summary>
/// A shared asset that names a category, such as a shop category or an item tag. Tags compare by
/// asset.
/// </summary>
[CreateAssetMenu(menuName = "ObjectTag")]
public class ObjectTag : ScriptableObject
{
    [SerializeField] private string tagName;

    public string TagName => tagName;
}
