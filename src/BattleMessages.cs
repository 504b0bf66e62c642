/*
 * Shows or hides a battle prompt panel in response to three game events. A selection request turns
 * the panel and its target text on with the supplied string, while either a cancel or a completed
 * target choice turns the panel and both texts off. All subscriptions live in one disposable set
 * that is cleared on enable and on disable, so the handlers run only while the component is
 * enabled.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UniRx;
using UnityEngine;

public class BattleMessages : MonoBehaviour
{
    private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();

    [SerializeField]
    [NotNull]
    private TextMeshProUGUI targetMessage;

    [SerializeField]
    [NotNull]
    private TextMeshProUGUI errorMessage;

    [SerializeField]
    [NotNull]
    private GameEventString gameEventRequestGemSelection;

    [SerializeField]
    [NotNull]
    private GameEvent gameEventCancelGemSelected;

    [SerializeField]
    [NotNull]
    private GameEventVector2Int gameEventTargetGemSelected;

    [SerializeField]
    [NotNull]
    private RectTransform rootTransform;

    private void OnEnable()
    {
        // Clearing before subscribing keeps a second enable from stacking duplicate handlers.
        this.compositeDisposable.Clear();
        this.gameEventCancelGemSelected.Event.AsObservable().Subscribe(_ => { this.OnGemSelectedCompleted(); })
            .AddTo(this.compositeDisposable);
        this.gameEventTargetGemSelected.Event.AsObservable().Subscribe(_ => { this.OnGemSelectedCompleted(); })
            .AddTo(this.compositeDisposable);
        this.gameEventRequestGemSelection.Event.AsObservable().Subscribe(this.OnRequestGemSelected)
            .AddTo(this.compositeDisposable);
    }

    private void OnGemSelectedCompleted()
    {
        this.rootTransform.gameObject.SetActive(false);
        this.targetMessage.enabled = false;
        this.errorMessage.enabled = false;
    }

    /// <summary>
    /// The error text is hidden here too, so a new request never appears next to a leftover error.
    /// </summary>
    private void OnRequestGemSelected(string text)
    {
        this.rootTransform.gameObject.SetActive(true);
        this.targetMessage.enabled = true;
        this.targetMessage.text = text;
        this.errorMessage.enabled = false;
    }

    private void OnDisable()
    {
        this.compositeDisposable.Clear();
    }
}
