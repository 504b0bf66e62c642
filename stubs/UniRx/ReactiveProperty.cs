// Stand-in for UniRx's ReactiveProperty<T> and its typed forms: Subscribe gives the current value, then each distinct change.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable
    {
        [UnityEngine.SerializeField] private T value;
        [NonSerialized] private System.Reactive.Subjects.Subject<T> changes = new System.Reactive.Subjects.Subject<T>();

        public ReactiveProperty() : this(default) { }
        public ReactiveProperty(T initialValue) => value = initialValue;

        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public bool HasValue => true;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            Changes.OnNext(value);
        }

        private System.Reactive.Subjects.Subject<T> Changes => changes ??= new System.Reactive.Subjects.Subject<T>();

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = Changes.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        public void Dispose() => Changes.OnCompleted();

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int initialValue) : base(initialValue) { } }
    [Serializable] public class LongReactiveProperty : ReactiveProperty<long> { public LongReactiveProperty() { } public LongReactiveProperty(long initialValue) : base(initialValue) { } }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } public FloatReactiveProperty(float initialValue) : base(initialValue) { } }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool initialValue) : base(initialValue) { } }
    [Serializable] public class StringReactiveProperty : ReactiveProperty<string> { public StringReactiveProperty() { } public StringReactiveProperty(string initialValue) : base(initialValue) { } }

    public static class ReactivePropertyExtensions
    {
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source, T initialValue = default)
        {
            var property = new ReactiveProperty<T>(initialValue);
            source.Subscribe(new System.Reactive.AnonymousObserver<T>(v => property.Value = v));
            return property;
        }

        public static IReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue = default) =>
            source.ToReactiveProperty(initialValue);
    }
}
