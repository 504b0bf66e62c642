using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

/// <summary>
/// The ids (pets, items, recipes) the player has unlocked, each new until its badge is cleared.
/// Kept in PlayerPrefs under saveKey.
/// </summary>
[CreateAssetMenu(menuName = "Collection/UnlockableCollection")]
public class UnlockableCollection : ScriptableObject
{
    [SerializeField]
    private string saveKey;

    /// <summary>
    /// Unlocked id to whether it is still new (unread).
    /// </summary>
    private readonly Dictionary<string, bool> unlockables = new Dictionary<string, bool>();

    public UnityEventString OnItemUnlocked { get; } = new UnityEventString();

    public int UnreadUnlockableCount => unlockables.Count(entry => entry.Value);

    /// <summary>
    /// True while the id's unlock is a first one: never unlocked, or unlocked and not yet seen.
    /// </summary>
    public bool UnlockFirstTime(string id)
    {
        return !unlockables.TryGetValue(id, out var isNew) || isNew;
    }

    public void AddToCollection(string id)
    {
        unlockables[id] = true;
        OnItemUnlocked.Invoke(id);
    }

    /// <summary>
    /// Marks the id as seen; an id never unlocked is left out.
    /// </summary>
    public void ClearNotification(string id)
    {
        if (unlockables.ContainsKey(id))
        {
            unlockables[id] = false;
        }
    }

    public bool ShowNotification(string id)
    {
        return unlockables.TryGetValue(id, out var isNew) && isNew;
    }

    public IEnumerable<string> GetKeys() => unlockables.Keys.ToList();

    /// <summary>
    /// Stored as "id:1|id:0", 1 for a new id.
    /// </summary>
    public IObservable<Unit> LoadDatabase()
    {
        unlockables.Clear();
        foreach (var entry in PlayerPrefs.GetString(saveKey, string.Empty).Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries))
        {
            var separator = entry.LastIndexOf(':');
            unlockables[entry.Substring(0, separator)] = entry.Substring(separator + 1) == "1";
        }

        return Observable.ReturnUnit();
    }

    public IObservable<Unit> SaveDatabase()
    {
        PlayerPrefs.SetString(saveKey, string.Join("|", unlockables.Select(entry => $"{entry.Key}:{(entry.Value ? 1 : 0)}")));
        PlayerPrefs.Save();
        return Observable.ReturnUnit();
    }
}
