/*
 * Shared asset that maps UI kinds, abilities and string ids to their RectTransforms, and abilities
 * to world positions, so scene objects can register themselves and others can look them up. Every
 * map is NonSerialized, so its runtime contents are not written into the asset, and
 * ShowInInspector lets Odin display them while playing. Clear empties every map at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;


[CreateAssetMenu(menuName = "UI/UITypeRegistry")]
public class RectTransformRegistry : ScriptableObject
{
    [NonSerialized, ShowInInspector]
    public Dictionary<UIType, RectTransform> UITypeTransform = new Dictionary<UIType, RectTransform>();

    [NonSerialized, ShowInInspector]
    public Dictionary<ManaScriptableObject, RectTransform> AbilityRectTransform = new Dictionary<ManaScriptableObject, RectTransform>();

    /// <summary>
    /// Private, so writes go through AddAbilityWorldPosition, which also raises the change event.
    /// </summary>
    [NonSerialized, ShowInInspector]
    private Dictionary<ManaScriptableObject, Vector3> AbilityWorldPosition = new Dictionary<ManaScriptableObject, Vector3>();

    [NonSerialized, ShowInInspector]
    public Dictionary<string, RectTransform> CraftingRectTransform = new Dictionary<string, RectTransform>();

    [NonSerialized, ShowInInspector]
	public Dictionary<string, RectTransform> AchievementRectTransform = new Dictionary<string, RectTransform>();
	
    [NonSerialized, ShowInInspector]
	public Dictionary<string, RectTransform> RewardRectTransform = new Dictionary<string, RectTransform>();

    [NonSerialized, ShowInInspector]
    public Dictionary<string, RectTransform> ShopRectTransform = new Dictionary<string, RectTransform>();

    [NonSerialized, ShowInInspector]
    public Dictionary<string, RectTransform> FtueRectTransform = new Dictionary<string, RectTransform>();

    [NonSerialized]
    public UnityEvent onAbilityWorldPositonChanged = new UnityEvent();

    public void Clear()
    {
        UITypeTransform.Clear();
        AbilityRectTransform.Clear();
        AbilityWorldPosition.Clear();
        CraftingRectTransform.Clear();
        AchievementRectTransform.Clear();
        RewardRectTransform.Clear();
        ShopRectTransform.Clear();
        FtueRectTransform.Clear();
    }

    /// <summary>
    /// A null key is ignored, and Unity's == also treats a destroyed object as null. An existing
    /// key is overwritten, and the event fires on every accepted call, even when the position is
    /// unchanged.
    /// </summary>
    public void AddAbilityWorldPosition(ManaScriptableObject key, Vector3 position)
    {
        if (key == null)
        {
            return;
        }

        AbilityWorldPosition[key] = position;
        onAbilityWorldPositonChanged.Invoke();
    }

    /// <summary>
    /// Returns Vector3.zero for an unregistered key, so a caller can't tell that case apart from a
    /// position at the origin.
    /// </summary>
    public Vector3 GetAbilityWorldPosition(ManaScriptableObject key)
    {
        if (AbilityWorldPosition.TryGetValue(key, out Vector3 pos))
        {
            return pos;
        }

        return Vector3.zero;
    }
}
