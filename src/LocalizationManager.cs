using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Turns the localization ids that assets hold into the texts of the active language.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
    /// <summary>
    /// What an id without a text gives, so callers can tell that there is nothing to show.
    /// </summary>
    public const string UnlocalizedText = "UNLOCALIZED";

    [Serializable]
    private class LocalizedTextDictionary : SerializableDictionary<string, string> { }

    [SerializeField] private LocalizedTextDictionary texts = new LocalizedTextDictionary();

    public List<string> IDs => texts.Keys.ToList();

    public string GetLocalizedText(string id)
    {
        if (string.IsNullOrEmpty(id) || !texts.TryGetValue(id, out var text))
        {
            return UnlocalizedText;
        }

        return text;
    }
}
