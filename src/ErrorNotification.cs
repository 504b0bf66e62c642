/*
 * Turns an ErrorMessage into an on-screen notification by taking the next pooled message object
 * from the QueuedNotification on the same object and filling its ErrorMessageUI.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(QueuedNotification))]
public class ErrorNotification : MonoBehaviour {
    private QueuedNotification notification;

    private void Awake() {
        notification = GetComponent<QueuedNotification>();
    }

    [Button]
    public void QueueMessage(ErrorMessage errorMessage) {
        GameObject displayObject = notification.QueueMessage();
        displayObject.GetComponent<ErrorMessageUI>().SetError(errorMessage.ErrorTitleId, errorMessage.ErrorBodyId, errorMessage.Parameters);
    }
}
