/*
 * Serializable pair of localization ids for a message's title and body, plus format arguments that
 * ErrorMessageUI passes to string.Format on the body.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class ErrorMessage {
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ValueDropdown("LocalizationValues")] [LocalizationRequired] [SerializeField] private string errorTitleId;
    [ValueDropdown("LocalizationValues")] [LocalizationRequired] [SerializeField] private string errorBodyId;
    [SerializeField] private object[] parameters;

    /// <summary>
    /// With no extra arguments, params yields an empty array, so the body is later shown
    /// unformatted.
    /// </summary>
    public ErrorMessage(string errorTitleId, string errorBodyId, params object[] parameters) {
        this.errorTitleId = errorTitleId;
        this.errorBodyId = errorBodyId;
        this.parameters = parameters;
    }

    public string ErrorTitleId => errorTitleId;
    /// <summary>
    /// Looked up in LocalizationManager on each read rather than stored.
    /// </summary>
    public string ErrorTitle => Singleton<LocalizationManager>.Instance.GetLocalizedText(errorTitleId);

    public string ErrorBodyId => errorBodyId;
    public string ErrorBody => Singleton<LocalizationManager>.Instance.GetLocalizedText(errorBodyId);

    public object[] Parameters => parameters;
}
