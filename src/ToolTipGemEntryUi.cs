/*
 * One pooled row of the gem tooltip. Setup writes the header and body into whichever labels are
 * assigned, and returns itself so spawning and filling fit one expression.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;

public class ToolTipGemEntryUi : MonoBehaviour
{
    [SerializeField, NotNull] private TextMeshProUGUI toolTipHeader;
    [SerializeField, NotNull] private TextMeshProUGUI toolTipText;
        
    public ToolTipGemEntryUi Setup(string header, string content)
    {
        if (toolTipHeader)
        {
            toolTipHeader.text = header;
        }

        if (toolTipText)
        {
            toolTipText.text = content;
        }

        return this;
    }
}
