/*
 * Marks this area as the active tutorial trigger in a FtueCollection while the "Player" tagged
 * collider enters, and shows a localized tooltip for the player. The tooltip comes from
 * FtueTriggerManager. The trigger ID is the GuidComponent's GUID as a string, and OnDisableTrigger
 * deactivates the object when given that ID.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(GuidComponent))]
public class FtueTrigger : MonoBehaviour
{
    [NotNull]
    [SerializeField]
    private FtueCollection ftueCollection;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedTooltipDescID;

    private string triggerId;

    private GuidComponent guidComponent;

    private const string PlayerTag = "Player";

    private ToolTipPlayer toolTip;

    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    public string TooltipDesc => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedTooltipDescID);

    private void Awake()
    {
        guidComponent = GetComponent<GuidComponent>();
        // Cached in Awake so the comparisons in OnDisableTrigger and OnTriggerEnter use a fixed
        // string.
        triggerId = guidComponent.GetGuid().ToString();
    }

    public void SetToolTip(ToolTipPlayer toolTip)
    {
        this.toolTip = toolTip;
    }

    public void OnDisableTrigger(string id)
    {
        if (triggerId == id)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == PlayerTag)
        {
            ftueCollection.UpdateActiveTrigger(triggerId);

            // Both calls are skipped when no tooltip was injected, for example for a trigger
            // outside the manager's layer.
            toolTip?.ShowText(string.Empty, TooltipDesc, "");
            toolTip?.ShowToolTipForPlayer(Singleton<Boot>.Instance.GameStore.Player.PlayerEntityId);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == PlayerTag)
        {
            // Hides the tooltip on exit; the active trigger in the collection is left unchanged.
            toolTip?.Hide();
        }
    }
}
