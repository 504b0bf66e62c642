// Stand-in for UniRx's Observable: the factories and operators the game uses, carried by System.Reactive; timers run on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public enum FrameCountType
    {
        Update,
        EndOfFrame
    }

    public static class Observable
    {
        private static readonly IObservable<Unit> unit = Rx.Return(Unit.Default, System.Reactive.Concurrency.ImmediateScheduler.Instance);

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);

        public static IObservable<T> Return<T>(T value) => Rx.Return(value, System.Reactive.Concurrency.ImmediateScheduler.Instance);

        public static IObservable<Unit> ReturnUnit() => unit;

        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, FrameClock.Time);

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Rx.Timer(dueTime, period, FrameClock.Time);

        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, FrameClock.Time);

        /// <summary>
        /// frameCountType is ignored here, so every frame timer counts whole frames on one clock;
        /// in UniRx, EndOfFrame makes the timer fire at the end of the frame instead.
        /// </summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Rx.Timer(FrameClock.FrameSpan(dueTimeFrameCount), FrameClock.Frames);

        /// <summary>Runs the coroutine on the dispatcher and gives one Unit when it ends; disposing stops it.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine) =>
            Rx.Create<Unit>(observer => MainThreadDispatcher.SendStartCoroutine(Run(coroutine(), observer)));

        private static IEnumerator Run(IEnumerator routine, IObserver<Unit> observer)
        {
            yield return routine;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);

        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);

        /// <summary>Waits for every source to complete, then gives their last values.</summary>
        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources)
        {
            var all = sources.ToArray();
            if (all.Length == 0) return Return(new T[0]);
            return Rx.Select(Rx.Zip(all.Select(s => Rx.DefaultIfEmpty(Rx.TakeLast(s, 1)))), values => values.ToArray());
        }

        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources) => WhenAll((IEnumerable<IObservable<Unit>>)sources);

        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources) => Rx.Select(WhenAll<Unit>(sources), _ => Unit.Default);

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);

        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);

        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, FrameClock.Time);

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, FrameClock.Time);

        /// <summary>
        /// As in TimerFrame, frameCountType is ignored here, while UniRx uses it to choose whether
        /// the delayed value comes out in Update or at the end of the frame.
        /// </summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            Rx.Delay(source, FrameClock.FrameSpan(frameCount), FrameClock.Frames);

        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) => Rx.Sample(source, interval, FrameClock.Time);

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Rx.Buffer(source, count);

        public static IObservable<TR> Zip<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, Func<T1, T2, T3, TR> resultSelector) =>
            Rx.Zip(source1, source2, source3, resultSelector);

        /// <summary>When the source completes, continues with the stream made from its last value (none if it gave none).</summary>
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) =>
            Rx.SelectMany(Rx.TakeLast(source, 1), selector);
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source) =>
            System.ObservableExtensions.Subscribe(source);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            System.ObservableExtensions.Subscribe(source, onNext);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            System.ObservableExtensions.Subscribe(source, onNext, onError);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) =>
            System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
    }
}
