// Stand-in for UniRx's UnityEvent.AsObservable extensions: each Invoke gives the arguments (several as a Tuple).
using System;
using UnityEngine.Events;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) =>
            Rx.Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) =>
            Rx.Create<T>(observer =>
            {
                UnityAction<T> call = observer.OnNext;
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });

        public static IObservable<Tuple<T0, T1>> AsObservable<T0, T1>(this UnityEvent<T0, T1> unityEvent) =>
            Rx.Create<Tuple<T0, T1>>(observer =>
            {
                UnityAction<T0, T1> call = (a, b) => observer.OnNext(Tuple.Create(a, b));
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });

        public static IObservable<Tuple<T0, T1, T2, T3>> AsObservable<T0, T1, T2, T3>(this UnityEvent<T0, T1, T2, T3> unityEvent) =>
            Rx.Create<Tuple<T0, T1, T2, T3>>(observer =>
            {
                UnityAction<T0, T1, T2, T3> call = (a, b, c, d) => observer.OnNext(Tuple.Create(a, b, c, d));
                unityEvent.AddListener(call);
                return Disposable.Create(() => unityEvent.RemoveListener(call));
            });
    }
}
