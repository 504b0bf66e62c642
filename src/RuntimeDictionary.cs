using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A shared asset mapping keys to the objects currently registered under them.
/// </summary>
public abstract class RuntimeDictionary<TKey, TValue> : ScriptableObject, IEnumerable<KeyValuePair<TKey, TValue>>
{
    private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

    /// <summary>
    /// A later value under the same key replaces the earlier one.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        items[key] = value;
    }

    public bool Remove(TKey key)
    {
        return items.Remove(key);
    }

    public bool Exists(TKey key)
    {
        return items.ContainsKey(key);
    }

    /// <summary>
    /// Returns the default value when nothing is registered under the key.
    /// </summary>
    public TValue Get(TKey key)
    {
        return items.TryGetValue(key, out var value) ? value : default;
    }

    /// <summary>
    /// Runs over a copy, so the action may remove entries.
    /// </summary>
    public void ActionOnAll(Action<TValue> action)
    {
        foreach (var value in items.Values.ToList())
        {
            action(value);
        }
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
