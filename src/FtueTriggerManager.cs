/*
 * Gives the shared tooltip to each FtueTrigger found under triggerLayer at Awake, and exposes the
 * enrage counter.
 */
using JetBrains.Annotations;
using UnityEngine;

public class FtueTriggerManager : Singleton<FtueTriggerManager>
{
    [NotNull]
    [SerializeField]
    private Transform triggerLayer;

    [NotNull]
    [SerializeField]
    private ToolTipPlayer toolTip;

    [NotNull]
    [SerializeField]
    private EnrageCounter enrageCounter;
    public EnrageCounter EnrageCounter => enrageCounter;

    private void Awake()
    {
        // With no includeInactive argument, triggers on inactive objects are not found here and
        // get no tooltip.
        var triggers = triggerLayer.gameObject.GetComponentsInChildren<FtueTrigger>();
        foreach (var trigger in triggers)
        {
            trigger.SetToolTip(toolTip);
        }
    }
}
