/*
 * Starts one tutorial on this object once the world is loaded and every listed condition has
 * succeeded. It marks the tutorial as started, plays the enter narrative, waits for the collection
 * to report that tutorial complete, plays the exit narrative and then fires the final UnityEvent.
 * A single disposable holds the current stage's subscription and is replaced at each stage. Each
 * replacement disposes the one before it. A tutorial already marked COMPLETED skips straight to
 * the end response.
 */
using System;
using JetBrains.Annotations;
using NetworkMessages;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class FtueRegister : SerializedMonoBehaviour
{
    [NotNull]
    [SerializeField]
    private List<BaseFtueConditionScriptable> conditions = new List<BaseFtueConditionScriptable>();

    [SerializeField]
    private FtueScriptableObject script;

    [SerializeField]
    public UnityEvent beginTrigger;

    [SerializeField]
    public UnityEvent afterBeginNarrativeTrigger;

    [SerializeField]
    public UnityEvent beforeEndNarrativeTrigger;

    [SerializeField]
    public UnityEvent response;

    private IDisposable disposable;

    private void Start()
    {

        // Without a script there is nothing to register, and nothing is subscribed.
        if (script == null)
        {
            return;
        }

        if (Singleton<GameStateManager>.Instance.IsInWorld)
        {
            LoadRegister();
        }
        else
        {
            disposable?.Dispose();
            disposable = Singleton<GameStateManager>.Instance.OnWorldLoaded.Subscribe(_ =>
            {
                LoadRegister();
            });
        }
    }

    private void LoadRegister()
    {
        // Drops the world-load subscription, so this runs once per load wait.
        disposable?.Dispose();

        foreach (var condition in conditions)
        {
            // Conditions are initialized with a null callback; progress is read from IsSuccessful
            // and OnSuccessObservable instead.
            condition.Initialize(null);
        }

        if (!conditions.Any() || conditions.All(condition => condition.IsSuccessful))
        {
            TriggerRegister();
        }
        else
        {
            // WhenAll emits only after every success stream has completed. The trigger then runs
            // one frame later.
            disposable = conditions.Select(condition => condition.OnSuccessObservable).WhenAll().DelayFrame(1).Subscribe(_ =>
            {
                TriggerRegister();
            });
        }
    }

    private void TriggerRegister()
    {
        // The started notification is sent before the status check, so an already completed
        // tutorial still reports a start.
        Singleton<Boot>.Instance.GameStore.FtueCollection.Initialize(script.FtueId);
        Dispatcher.Dispatch<NotificationSimulation, NotificationAction>(Singleton<Boot>.Instance.GameStore.notificationSimulationState, new NotificationFtueStarted()
        {
            FtueId = script.FtueId
        });

        var selectedFtue = Singleton<Boot>.Instance.GameStore.FtueCollection.Ftues.FirstOrDefault(ftue => script == ftue.FtueScript);
        if (selectedFtue != null && selectedFtue.Status == FtueStatusEnum.COMPLETED)
        {
            LaunchEndResponse();
        }
        else
        {
            disposable?.Dispose();
            LaunchPreResponse();
            disposable = Singleton<FtueNarrativeManager>.Instance
                .ShowNarrative(script.OnEnterNarrativeSequence)
                .Subscribe(_ =>
                {
                    LaunchAfterFirstNarrativeResponse();
                    // Status is read again here, after the enter narrative, so a tutorial
                    // completed meanwhile goes straight to the end response.
                    if (selectedFtue != null && selectedFtue.Status == FtueStatusEnum.COMPLETED)
                    {
                        LaunchEndResponse();
                    }
                    else
                    {
                        disposable?.Dispose();
                        // Waits only for this script's FtueId; completions of other tutorials are
                        // filtered out.
                        disposable = Singleton<Boot>.Instance.GameStore.FtueCollection.OnFtueComplete
                            .AsObservable()
                            .Where(ftueId => script.FtueId == ftueId)
                            .Subscribe(ftueId =>
                            {
                                Dispatcher.Dispatch<NotificationSimulation, NotificationAction>(Singleton<Boot>.Instance.GameStore.notificationSimulationState, new NotificationFtueCompleted()
                                {
                                    FtueId = script.FtueId
                                });
                                disposable?.Dispose();
                                LaunchBeforeEndNarrativeResponse();
                                disposable = Singleton<FtueNarrativeManager>.Instance
                                    .ShowNarrative(script.OnExitNarrativeSequence)
                                    .Subscribe(_2 =>
                                    {
                                        LaunchEndResponse();
                                    });
                            });
                    }
                });
        }
    }

    private void LaunchPreResponse()
    {
        beginTrigger?.Invoke();
    }

    private void LaunchAfterFirstNarrativeResponse()
    {
        afterBeginNarrativeTrigger?.Invoke();
    }

    private void LaunchBeforeEndNarrativeResponse()
    {
        beforeEndNarrativeTrigger?.Invoke();
    }

    /// <summary>
    /// Hides the narrative only when an enter sequence is assigned, then invokes the final
    /// response.
    /// </summary>
    private void LaunchEndResponse()
    {
        disposable?.Dispose();
        if (script.OnEnterNarrativeSequence)
        {
            Singleton<FtueNarrativeManager>.Instance.HideNarrative();
        }
        response?.Invoke();
    }
}
