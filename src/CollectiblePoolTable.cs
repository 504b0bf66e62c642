/*
 * Asset holding an inspector-edited list of collectible pool entries, usable with foreach or LINQ;
 * both enumerators hand out the list's own enumerator, so the list must not change during
 * iteration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(menuName = "Server/Database/CollectiblePool")]
public class CollectiblePoolTable : SerializedScriptableObject, IEnumerable<CollectiblePoolEntry>
{
    [SerializeField]
    private List<CollectiblePoolEntry> collectiblePool = new List<CollectiblePoolEntry>();

    public IEnumerator<CollectiblePoolEntry> GetEnumerator()
    {
        return collectiblePool.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return collectiblePool.GetEnumerator();
    }
}
