using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;
using JetBrains.Annotations;

#if UNITY_IOS
using UnityEngine.iOS;
#endif

public struct NativeNotificationLocalizationKeys
{
    [NotNull]
    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    public string TitleId;
    [NotNull]
    [ValueDropdown("LocalizationValues")]
    [LocalizationRequired]
    public string BodyId;
}

public enum MppNativeNotificationGroup
{
    Unknown,
    NewPlayer,
    FreeItem
};
