/*
 * Badge topics as bit flags, one bit each, so several topics combine with bitwise OR and are
 * tested with HasFlag.
 */
using System;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[Flags]
public enum NotificationBadgeTopic
{
    /// <summary>
    /// UNKNOWN takes the lowest bit rather than zero, so a value of zero holds no topic.
    /// </summary>
    UNKNOWN = 0x00001,
    NEW_INVENTORY_ITEM = 0x00002,
    NEW_CRAFTING_RECIPE = 0x00004,
    NEW_PET = 0x00008,
    NEW_ACHIEVEMENT_CLAIM = 0x00010,
    PET_FEED_EVOLVE = 0x00020,
    AVAILABLE_DAILIES =0x00040,
    FREE_ITEMS = 0x00080,
    NEW_PET_MANA_BLUE = 0x00100,
    NEW_PET_MANA_GREEN = 0x00200,
    NEW_PET_MANA_RED = 0x00400
};
