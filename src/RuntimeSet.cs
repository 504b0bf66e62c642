using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shared asset holding the objects that are currently registered, each at most once.
/// </summary>
public abstract class RuntimeSet<T> : ScriptableObject
{
    protected readonly List<T> items = new List<T>();

    public List<T> Items => items;

    /// <summary>
    /// Returns false when the item was already in the set.
    /// </summary>
    public virtual bool Add(T item)
    {
        if (items.Contains(item))
        {
            return false;
        }

        items.Add(item);
        return true;
    }

    public virtual bool Remove(T item)
    {
        return items.Remove(item);
    }
}
