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

    [Serializable]
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        [UnityEngine.SerializeField] private T value;
        [NonSerialized] private Subject<T> changes;

        public ReactiveProperty() : this(default) { }
        public ReactiveProperty(T initialValue) => value = initialValue;

        /// <summary>Whether a value is held: false while it is null (its callers read it as "the slot is not empty").</summary>
        public bool HasValue => value != null;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            changes?.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = (changes ??= new Subject<T>()).Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int initialValue) : base(initialValue) { } }
    [Serializable] public class LongReactiveProperty : ReactiveProperty<long> { public LongReactiveProperty() { } public LongReactiveProperty(long initialValue) : base(initialValue) { } }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool initialValue) : base(initialValue) { } }
}
