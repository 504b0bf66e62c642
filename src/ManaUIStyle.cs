/*
 * Asset that maps each mana asset to a banner sprite and a color, edited as dictionaries in the
 * inspector through Odin's serialized ScriptableObject base.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Style/ManaUIStyle")]
public class ManaUIStyle : SerializedScriptableObject
{
    [SerializeField] private Dictionary<ManaScriptableObject, Sprite> manaBanners = new Dictionary<ManaScriptableObject, Sprite>();
    [SerializeField] private Dictionary<ManaScriptableObject, Color32> manaColors = new Dictionary<ManaScriptableObject, Color32>();

    /// <summary>
    /// Returns the live dictionary, so callers can change the asset's entries.
    /// </summary>
    public Dictionary<ManaScriptableObject, Sprite> ManaBanners => manaBanners;
    public Dictionary<ManaScriptableObject, Color32> ManaColors => manaColors;
}
