/*
 * Drives the tutorial dialogue UI: a speech panel with a speaker portrait and a separate hint
 * panel, each opened, advanced and closed by Timeline clips. ShowNarrative returns an observable
 * that plays a FtueNarrativeTextSequence step by step, moving to the next step on each UI touch-up
 * and emitting once after the last step. While a sequence runs, IsPlaying is true and the blocker
 * event is raised unless disabled. EndNarrative resets both. A "tap to continue" prompt appears
 * after a delay and is hidden on every tap, so it shows only when the player waits.
 */
using System;
using HedgehogTeam.EasyTouch;
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

public class FtueNarrativeManager : Singleton<FtueNarrativeManager>
{
    /// <summary>
    /// Set when a sequence starts and cleared in EndNarrative.
    /// </summary>
    public bool IsPlaying { get; private set; }

    [NotNull]
    [SerializeField]
    private GameObject hintPanel;

    [NotNull]
    [SerializeField]
    private GameObject narrativePanel;

    [NotNull]
    [SerializeField]
    private Image narrativePanelBackground;

    [NotNull]
    [SerializeField]
    private PlayableDirector hintPanelDirector;

    [NotNull]
    [SerializeField]
    private PlayableDirector narrativePanelDirector;

    [NotNull]
    [SerializeField]
    private TimelineAsset openHintPanelTimeline;

    [NotNull]
    [SerializeField]
    private TimelineAsset closeHintPanelTimeline;

    [NotNull]
    [SerializeField]
    private TimelineAsset openNarrativePanelTimeline;

    [NotNull]
    [SerializeField]
    private TimelineAsset closeNarrativePanelTimeline;

    [NotNull]
    [SerializeField]
    private TimelineAsset nextNarrativePanelTimeline;

    [NotNull]
    [SerializeField]
    private Image characterIcon;

    [NotNull]
    [SerializeField]
    private TextMeshProUGUI characterNameText;

    [NotNull]
    [SerializeField]
    private TextMeshProUGUI characterSpeechText;

    [NotNull]
    [SerializeField]
    private TextMeshProUGUI hintText;

    [NotNull]
    [SerializeField]
    private GameEvent showFtueBlocker;

    [NotNull]
    [SerializeField]
    private GameEvent hideFtueBlocker;

    [NotNull]
    [SerializeField]
    private UILocator locators;

    /// <summary>
    /// Every wait is the clip's duration times this factor, so a 1.0 s clip waits 0.3 s and the
    /// next step can start before the clip ends.
    /// </summary>
    [SerializeField]
    private float adjustedAnimationLengthModifier = 0.3f;

    /// <summary>
    /// Seconds after a step appears before the tap prompt is shown.
    /// </summary>
    [SerializeField]
    private float tapToContinuePromptTime = 2.0f;

    [NotNull]
    [SerializeField]
    private GameObject tapToContinuePrompt;

    private IDisposable tapToContinuePromptDisposable;

    public void HideNarrative()
    {
        StartCoroutine(DoHideNarrative());
    }

    /// <summary>
    /// Closes whichever panels are active, hint first, then speech, waiting a scaled clip length
    /// after each.
    /// </summary>
    private IEnumerator DoHideNarrative()
    {
        if (hintPanel.activeSelf)
        {
            hintPanelDirector.Play(closeHintPanelTimeline);
            yield return new WaitForSeconds((float)closeHintPanelTimeline.duration * adjustedAnimationLengthModifier);
        }
        if (narrativePanel.activeSelf)
        {
            narrativePanelDirector.Play(closeNarrativePanelTimeline);
            yield return new WaitForSeconds((float)closeNarrativePanelTimeline.duration * adjustedAnimationLengthModifier);
        }
    }

    /// <summary>
    /// Disposes any pending delay first, so only the latest step's timer can reveal the prompt.
    /// </summary>
    private void ShowTapToContinuePromptAfterTime()
    {
        tapToContinuePromptDisposable?.Dispose();
        tapToContinuePromptDisposable = Observable.ReturnUnit().Delay(System.TimeSpan.FromSeconds(tapToContinuePromptTime)).Subscribe(_ =>
        {
            tapToContinuePrompt.SetActive(true);
        });
    }

    private void HideTapToContinuePrompt()
    {
        tapToContinuePromptDisposable?.Dispose();
        tapToContinuePrompt.SetActive(false);
    }

    /// <summary>
    /// A null sequence completes at once. A sequence marked onlyDisplayInWorld that is started
    /// outside the world waits for the next change to the World scene before playing.
    /// </summary>
    public IObservable<Unit> ShowNarrative(FtueNarrativeTextSequence narrativeTextSequence, bool showTap = true,
        bool enableBlocker = true)
    {
        if (narrativeTextSequence == null)
        {
            return ShowNarrativeObservable(narrativeTextSequence, showTap, enableBlocker);
        }

        if (narrativeTextSequence.onlyDisplayInWorld)
        {
            if (Singleton<GameStateManager>.Instance.IsInWorld)
            {
                return ShowNarrativeObservable(narrativeTextSequence, showTap, enableBlocker);
            }
            else
            {
                // The inner playback is started only when the scene event arrives. Its single
                // value is forwarded and the outer observable then completes. Disposing the result
                // drops both subscriptions.
                return Observable.Create<Unit>(
                    observer =>
                    {
                        var compositeDisposable = new CompositeDisposable();
                        Singleton<GameStateManager>.Instance.OnSceneChanged
                            .Where(scene => scene == GameStateManager.eScene.World)
                            .Subscribe(_ =>
                            {
                                ShowNarrativeObservable(narrativeTextSequence, showTap, enableBlocker)
                                    .Subscribe(val =>
                                    {
                                        observer.OnNext(val);
                                        observer.OnCompleted();
                                    })
                                    .AddTo(compositeDisposable);
                            })
                            .AddTo(compositeDisposable);
                        return compositeDisposable;
                    });
            }
        }
        else
        {
            return ShowNarrativeObservable(narrativeTextSequence, showTap, enableBlocker);
        }
    }

    /// <summary>
    /// The setup before the return (IsPlaying, blocker, hiding the prompt, stopping coroutines)
    /// runs when this method is called, not when the result is subscribed. StopAllCoroutines
    /// cancels any running hide or step animation from this manager.
    /// </summary>
    private IObservable<Unit> ShowNarrativeObservable(FtueNarrativeTextSequence narrativeTextSequence, bool showTap,
             bool enableBlocker)
    {
        if (narrativeTextSequence == null)
        {
            return Observable.ReturnUnit();
        }

        List<FtueNarrativeText> narrativeTexts = narrativeTextSequence.NarrativeTexts;
        IsPlaying = true;
        int index = 0;
        if (enableBlocker)
        {
            showFtueBlocker.Raise();
        }
        HideTapToContinuePrompt();
        StopAllCoroutines();
        return Observable
            .FromCoroutine(() => DoShowNarrative(narrativeTexts[0], true, showTap))
            .ContinueWith(_ =>
                    Observable.Create<Unit>(
                        observer =>
                        {
                            var compositeDisposable = new CompositeDisposable();
                            EasyTouch.UIElementTouchUpHandler onTouchUp = null;
                            // Unhooks the touch handler before ending, so later taps no longer
                            // advance this sequence.
                            Action finishNarrative = () =>
                            {
                                EasyTouch.On_UIElementTouchUp -= onTouchUp;
                                EndNarrative();
                                observer.OnNext(Unit.Default);
                                observer.OnCompleted();
                            };
                            // Each tap advances one step. A tap on the last step finishes. With
                            // three steps: the first is shown, a tap shows the second, another
                            // shows the third, and a third tap finishes.
                            onTouchUp = gesture =>
                            {
                                HideTapToContinuePrompt();
                                if (index < narrativeTexts.Count - 1)
                                {
                                    index++;
                                    Observable.FromCoroutine(() => DoShowNarrative(narrativeTexts[index], false, showTap))
                                        .Subscribe(_2 =>
                                        {
                                            // If the last step has no speech text, the sequence
                                            // ends as soon as its animation is done, without
                                            // waiting for another tap.
                                            if (index == narrativeTexts.Count - 1 && narrativeTexts[index].LocalizedNarrativeText == LocalizationManager.UnlocalizedText)
                                            {
                                                finishNarrative();
                                            }
                                        })
                                        .AddTo(compositeDisposable);
                                }
                                else
                                {
                                    finishNarrative();
                                }

                            };
                            EasyTouch.On_UIElementTouchUp += onTouchUp;
                            return compositeDisposable;
                        })
           );
    }

    /// <summary>
    /// Entries are compared against LocalizationManager.UnlocalizedText to decide whether each
    /// panel is shown or closed. The speech panel is handled first, then the hint panel, each
    /// waiting its scaled clip length.
    /// </summary>
    public IEnumerator DoShowNarrative(FtueNarrativeText narrativeText, bool isFirst = false, bool showTap = false)
    {
        if (narrativeText.NarrativeCharacter)
        {
            characterIcon.sprite = narrativeText.NarrativeCharacter.Image;
            characterNameText.text = narrativeText.NarrativeCharacter.Name;
        }

        narrativePanel.transform.position = locators.GetPosition(narrativeText.Locator);
        // The panel background is shown only at the Bottom locator.
        narrativePanelBackground.enabled = narrativeText.Locator == UILocator.Locator.Bottom;
        var hasNarrative = narrativeText.LocalizedNarrativeText != LocalizationManager.UnlocalizedText;
        if (hasNarrative)
        {
            if (showTap)
            {
                ShowTapToContinuePromptAfterTime();
            }
            characterSpeechText.text = narrativeText.LocalizedNarrativeText;
            // The first step plays the open clip; later steps play the "next" clip over the
            // already open panel.
            if (isFirst)
            {
                narrativePanelDirector.Play(openNarrativePanelTimeline);
                yield return new WaitForSeconds((float)openNarrativePanelTimeline.duration * adjustedAnimationLengthModifier);
            }
            else
            {
                narrativePanelDirector.Play(nextNarrativePanelTimeline);
                yield return new WaitForSeconds((float)nextNarrativePanelTimeline.duration * adjustedAnimationLengthModifier);
            }
        }
        else if (narrativePanel.activeSelf)
        {
            narrativePanelDirector.Play(closeNarrativePanelTimeline);
            yield return new WaitForSeconds((float)closeNarrativePanelTimeline.duration * adjustedAnimationLengthModifier);
        }

        // A step without a hint closes an open hint panel, so hints do not carry over from earlier
        // steps.
        var hasHint = narrativeText.LocalizedHintText != LocalizationManager.UnlocalizedText;
        if (hasHint)
        {
            hintText.text = narrativeText.LocalizedHintText;
            hintPanelDirector.Play(openHintPanelTimeline);
            yield return new WaitForSeconds((float)openHintPanelTimeline.duration * adjustedAnimationLengthModifier);
        }
        else if (hintPanel.activeSelf)
        {
            hintPanelDirector.Play(closeHintPanelTimeline);
            yield return new WaitForSeconds((float)closeHintPanelTimeline.duration * adjustedAnimationLengthModifier);
        }
    }

    /// <summary>
    /// Only resets state and hides the prompt; the panels stay open until HideNarrative runs.
    /// </summary>
    private void EndNarrative()
    {
        IsPlaying = false;
        hideFtueBlocker.Raise();
        HideTapToContinuePrompt();
    }

    /// <summary>
    /// Plays the narrative linked to the board trigger ID, if that data exists. showTap also
    /// decides whether the blocker is raised. When showTap is true, gem highlights and the board's
    /// tutorial context are cleared after the sequence ends.
    /// </summary>
    public void ShowBoardDialog(string playerId, string boardTriggerId, bool showTap = true)
    {
        var ftueBoardTriggerData = Singleton<Boot>.Instance.FtueSystem.GetFtueBoardTriggerData(boardTriggerId);
        if (ftueBoardTriggerData)
        {
            ShowNarrative(ftueBoardTriggerData.FtueNarrativeSequence, showTap, showTap).Subscribe((_) =>
            {
                if (showTap)
                {
                    var boardVisual = Singleton<Boot>.Instance.GameStore.VisualController.BoardVisual;
                    boardVisual.UnhighlightGems();
                    boardVisual.HideFtueContext();
                }
            });
        }
    }

    /// <summary>
    /// Forwards to the three-argument overload and does not pass gemId on.
    /// </summary>
    public void ShowBoardDialog(string playerId, string boardTriggerId, string gemId, bool showTap)
    {
        ShowBoardDialog(playerId, boardTriggerId, showTap);
    }
}
