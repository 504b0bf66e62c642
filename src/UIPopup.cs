/*
 * Popup that coordinates with a shared UIPopupSet and stays registered with it while enabled. Show
 * returns if this popup is already current, queues itself when another popup is active and queuing
 * is on, and otherwise hides all others and activates itself. Hide fires onClose, tells the set,
 * then deactivates the object, which also runs OnDisable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class UIPopup : MonoBehaviour
{
    [SerializeField] private UnityEvent onOpen = new UnityEvent();
    [SerializeField] private UnityEvent onClose = new UnityEvent();
    [SerializeField] private UIPopupSet popupSet;
    [SerializeField] private bool queuePopup;

    private void Awake()
    {
    }

    private void OnEnable()
    {
        popupSet.Add(this);
    }

    private void OnDisable() 
    {
        popupSet.OnPopupHide(this);
        popupSet.Remove(this);
    }

    public void Show()
    {
        if (popupSet.CurrentPopup == this)
        {
            return;
        }

        if (popupSet.HasActivePopup && queuePopup)
        {
            Queue();
            return;
        }
        popupSet.HideAll();
        popupSet.OnPopupShow(this);
        gameObject.SetActive(true);
        onOpen.Invoke();
    }

    public void Hide()
    {
        onClose.Invoke();
        popupSet.OnPopupHide(this);
        gameObject.SetActive(false);
    }

    public void Queue()
    {
        popupSet.QueuePopup(this);
    }
}
