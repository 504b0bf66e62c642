// Stand-in for UniRx.Triggers' ObservableUpdateTrigger and UpdateAsObservable: a Unit each Update until the object is destroyed.
using System;

namespace UniRx.Triggers
{
    public sealed class ObservableUpdateTrigger : UnityEngine.MonoBehaviour
    {
        private Subject<Unit> update;

        private void Update() => update?.OnNext(Unit.Default);

        private void OnDestroy() => update?.OnCompleted();

        public IObservable<Unit> UpdateAsObservable() => update ??= new Subject<Unit>();
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this UnityEngine.Component component)
        {
            if (component == null || component.gameObject == null) return System.Reactive.Linq.Observable.Empty<Unit>();
            var trigger = component.GetComponent<ObservableUpdateTrigger>();
            if (trigger == null) trigger = component.gameObject.AddComponent<ObservableUpdateTrigger>();
            return trigger.UpdateAsObservable();
        }
    }
}
