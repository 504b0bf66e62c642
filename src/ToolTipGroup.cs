/*
 * Shared asset that records the open tooltip of a group. Showing a different tooltip hides the
 * recorded one first, re-showing the recorded one does nothing, and hiding clears the record only
 * for that tooltip.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "UI/ToolTipGroup")]
public class ToolTipGroup : ScriptableObject
{
    private ToolTip currentActiveTooltip;

    public void OnShowToolTip(ToolTip toolTip)
    {
        if (currentActiveTooltip == toolTip)
        {
            return;
        }

        if (currentActiveTooltip != null)
        {
            currentActiveTooltip.Hide();
        }
        currentActiveTooltip = toolTip;
    }

    public void OnHideToolTip(ToolTip toolTip)
    {
        if (currentActiveTooltip == toolTip)
        {
            currentActiveTooltip = null;
        }
    }
}
