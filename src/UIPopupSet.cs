using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The enabled popups of one screen, the one being shown, and the popups queued behind it. When
/// the shown popup hides, the next queued one is shown.
/// </summary>
[CreateAssetMenu(menuName = "RuntimeSet/UIPopupSet")]
public class UIPopupSet : RuntimeSet<UIPopup>
{
    private readonly Queue<UIPopup> queue = new Queue<UIPopup>();
    private UIPopup currentPopup;
    private bool isHidingAll;

    public UIPopup CurrentPopup => currentPopup;
    public bool HasActivePopup => currentPopup != null;

    public void OnPopupShow(UIPopup popup)
    {
        currentPopup = popup;
    }

    public void OnPopupHide(UIPopup popup)
    {
        if (currentPopup != popup)
        {
            return;
        }

        currentPopup = null;
        // While HideAll makes room for another popup, the queue waits for that one to close.
        if (!isHidingAll && queue.Count > 0)
        {
            queue.Dequeue().Show();
        }
    }

    public void QueuePopup(UIPopup popup)
    {
        if (!queue.Contains(popup))
        {
            queue.Enqueue(popup);
        }
    }

    public void HideAll()
    {
        isHidingAll = true;
        foreach (var popup in Items.ToList())
        {
            popup.Hide();
        }
        isHidingAll = false;
    }
}
