/*
 * Shared message box. The first instance to wake becomes Instance, and later ones destroy their
 * objects. Show opens the popup through UIPopup and shows yes and no only for supplied callbacks,
 * and every button hides the box before running its stored callback. ShowOverlay instead activates
 * the popup object directly, skipping the popup set, always shows no, and clears the no and close
 * callbacks.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMessageBox : MonoBehaviour
{
    [SerializeField, NotNull] private UIPopup popup;
    [SerializeField, NotNull] private TextMeshProUGUI header;
    [SerializeField, NotNull] private TextMeshProUGUI message;
    [SerializeField, NotNull] private Button yes;
    [SerializeField, NotNull] private Button no;
    [SerializeField, NotNull] private Button close;

    private static UIMessageBox instance;

    public static UIMessageBox Instance => instance;

    private System.Action yesAction;
    private System.Action noAction;
    private System.Action closeAction;

    private void Awake()
    {
        if (instance == null){
            instance = this;
        }
        else {
            // Destroy takes effect at the end of the frame, so the listener setup below still runs
            // on a duplicate.
            Destroy(gameObject);
        }
        yes.onClick.AddListener(OnYes);
        no.onClick.AddListener(OnNo);
        close.onClick.AddListener(OnClose);
    }

    public void Show(string headerMsg, string msg, System.Action yesAction = null, System.Action noAction = null, System.Action closeAction = null)
    {
        popup.Show();
        yes.gameObject.SetActive(yesAction != null);
        no.gameObject.SetActive(noAction != null);
        header.text = headerMsg;
        message.text = msg;
        // Each Show overwrites the stored callbacks, so a box reopened before a click runs only
        // the latest ones.
        this.yesAction = yesAction;
        this.noAction = noAction;
        this.closeAction = closeAction;
    }

    public void ShowOverlay(string headerMsg, string msg, System.Action yesAction = null)
    {
        popup.gameObject.SetActive(true);
        yes.gameObject.SetActive(yesAction != null);
        no.gameObject.SetActive(true);
        header.text = headerMsg;
        message.text = msg;
        this.yesAction = yesAction;
        this.noAction = null;
        this.closeAction = null;
    }

    public void Hide()
    {
        popup.Hide();
    }

    private void OnYes()
    {
        // Hiding before invoking lets a callback open the box again through Show without it being
        // closed straight after.
        Hide();
        yesAction?.Invoke();
    }
    
    private void OnNo()
    {
        Hide();
        noAction?.Invoke();
    }

    private void OnClose()
    {
        Hide();
        closeAction?.Invoke();
    }
}
