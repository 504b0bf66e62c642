/*
 * Fills a notification's title and body text from localization ids, formatting the body with any
 * given parameters.
 */
using TMPro;
using UnityEngine;

public class ErrorMessageUI : MonoBehaviour {
    [SerializeField] private TextMeshProUGUI errorTitle;
    [SerializeField] private TextMeshProUGUI errorBody;

    public void SetError(string localizedErrorTitleId, string localizedErrorBodyId, params object[] parameters) {
        // Either text field may be left unassigned; that part is then skipped.
        if (errorTitle != null) {
            errorTitle.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedErrorTitleId);
        }

        if (errorBody != null) {
            var errorMessage = Singleton<LocalizationManager>.Instance.GetLocalizedText(localizedErrorBodyId);
            var message = errorMessage;
            // Formatting only when parameters exist lets a body with literal braces pass without
            // string.Format.
            if (parameters != null && parameters.Length > 0) {
                message = string.Format(errorMessage, parameters);
            }

            errorBody.text = message;
        }
    }
}
