/*
 * Completes an FTUE condition once a chosen set of game events has fired a set number of times in
 * total. Initialize builds one Unit stream per configured event. Events that carry a value are
 * filtered against their ResultGameEvent entry. The streams are merged, and every timesCalled
 * matching events trigger OnSuccess. OnSuccess disposes the shared subscription, so only the first
 * completed batch counts. Calling Initialize again first drops any earlier subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

public class FtueConditionGameEventFired : BaseFtueConditionScriptable
{
    private IDisposable disposable;

    [NotNull] [SerializeField] private List<GameEvent> gameEvents = new List<GameEvent>();
    [SerializeField] private Dictionary<GameEventString, ResultGameEvent<string>> gameEventStrings = new Dictionary<GameEventString, ResultGameEvent<string>>();
    [SerializeField] private Dictionary<GameEventVector3, ResultGameEvent<Vector3>> gameEventVector3s = new Dictionary<GameEventVector3, ResultGameEvent<Vector3>>();
    [SerializeField] private Dictionary<GameEventInt, ResultGameEvent<int>> gameEventInts = new Dictionary<GameEventInt, ResultGameEvent<int>>();
    [SerializeField] private Dictionary<GameEventInsufficientItem, ResultGameEvent<ItemScriptableObject>> gameEventInsufficientItems = new Dictionary<GameEventInsufficientItem, ResultGameEvent<ItemScriptableObject>>();
    [MinValue(1)]
    [SerializeField] public int timesCalled;

    [ValueDropdown(nameof(LocalizationValues))]
    [LocalizationRequired]
    public string LocalizedDescID;

    [UsedImplicitly]
    private List<string> LocalizationValues => Singleton<LocalizationManager>.Instance.IDs;

    [ShowInInspector]
    [ReadOnly]
    private string Description => Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);

    public override void Initialize(Action callback)
    {
        base.Initialize(callback);

        // Drops the subscription from an earlier Initialize so that a second call cannot leave two
        // merged streams running at once.
        disposable?.Dispose();

        // Starts as an empty sequence so the Concat calls below still work when gameEvents is
        // empty.
        IEnumerable<IObservable<Unit>> collection = new List<IObservable<Unit>>();

        if (gameEvents.Count > 0)
        {
            // Assigns rather than concatenates, which is correct only because collection is still
            // empty at this point.
            collection = gameEvents.Select(gameEvent => gameEvent.Event.AsObservable());
        }

        if (gameEventStrings != null)
        {
            collection = collection.Concat(gameEventStrings.Select(pair =>
            {
                // An entry passes when it is marked Ignored, which accepts any payload, or when
                // the payload equals Result; matching string events are then reduced to Unit so
                // they merge with the others.
                return pair.Key.Event
                    .AsObservable()
                    .Where(val => pair.Value.Ignored || pair.Value.Result == val)
                    .Select(_ => Unit.Default);
            }));
        }

        if (gameEventVector3s != null)
        {
            collection = collection.Concat(gameEventVector3s.Select(pair =>
            {
                // Unity's Vector3 == compares with a small tolerance, so a Result that is very
                // close to the payload also matches.
                return pair.Key.Event
                    .AsObservable()
                    .Where(val => pair.Value.Ignored || pair.Value.Result == val)
                    .Select(_ => Unit.Default);
            }));
        }

        if (gameEventInts != null)
        {
            collection = collection.Concat(gameEventInts.Select(pair =>
            {
                return pair.Key.Event
                    .AsObservable()
                    .Where(val => pair.Value.Ignored || pair.Value.Result == val)
                    .Select(_ => Unit.Default);
            }));
        }

        if (gameEventInsufficientItems != null)
        {
            collection = collection.Concat(gameEventInsufficientItems.Select(pair =>
            {
                // For this event only the payload's third element is compared with the configured
                // item.
                return pair.Key.Event
                    .AsObservable()
                    .Where(val => pair.Value.Ignored || pair.Value.Result == val.Item3)
                    .Select(_ => Unit.Default);
            }));
        }
        
        // Materializes the lazy Concat chain once so that Any and Merge below work on the same
        // list of streams.
        var buffers = collection.ToList();

        // A zero count becomes 1, because Buffer needs a positive count; with 1, every matching
        // event completes a batch.
        if (timesCalled == 0) timesCalled = 1;
        
        if (buffers.Any())
        {
            // Events from all sources count toward one shared total. With timesCalled = 3, for
            // example, one string match followed by two plain events fills the first buffer, and
            // OnSuccess runs on the third event.
            disposable = buffers.Merge().Buffer(timesCalled).Subscribe(_ => OnSuccess());
        }
        else
        {
            // With no events configured, nothing could ever fire, so the condition succeeds at
            // once.
            OnSuccess();
        }
    }

    public override void OnSuccess()
    {
        base.OnSuccess();

        disposable?.Dispose();
    }

    public override string GetDescription()
    {
        return Singleton<LocalizationManager>.Instance.GetLocalizedText(LocalizedDescID);
    }

    /// <summary>
    /// Holds the expected payload for one valued event; Ignored turns the payload check off.
    /// </summary>
    public class ResultGameEvent<T>
    {
        public bool Ignored;
        public T Result;
    }
}
