/*
 * Locks a button by making it non-interactive and activating a separate lock button, and unlocks
 * by reversing both. ShowToolTip shows the text for LocalizedTooltipDescID with an empty title,
 * placed using this object's rect.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class FtueLockUi : MonoBehaviour {
    /// <summary>
    /// Referenced by name from the ValueDropdown on LocalizedTooltipDescID, which is why it is
    /// marked as used implicitly.
    /// </summary>
    [UsedImplicitly] private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;
    [ShowInInspector] [ReadOnly] public string TooltipDesc => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedTooltipDescID);

    [NotNull] [SerializeField] private Button mainButton = null;
    [NotNull] [SerializeField] private Button lockButton = null;
    [NotNull] [SerializeField] private ToolTip toolTip = null;

    [ValueDropdown("LocalizationValues")] [LocalizationRequired] public string LocalizedTooltipDescID;

    public void LockButton() {
        mainButton.interactable = false;
        lockButton.gameObject.SetActive(true);
    }

    public void UnlockButton() {
        mainButton.interactable = true;
        lockButton.gameObject.SetActive(false);
    }

    public void ShowToolTip() {
        toolTip.ShowText(string.Empty, TooltipDesc);
        toolTip.SetupTopToolTipUiPosition(this.rectTransform());
    }
}
