// Stand-in for UniRx's ReactiveCollection<T>: a Collection<T> that reports adds, removes, replaces and count changes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    public struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
    }

    public struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
    }

    public struct CollectionReplaceEvent<T>
    {
        public int Index { get; }
        public T OldValue { get; }
        public T NewValue { get; }
        public CollectionReplaceEvent(int index, T oldValue, T newValue) { Index = index; OldValue = oldValue; NewValue = newValue; }
    }

    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] private Subject<CollectionAddEvent<T>> add;
        [NonSerialized] private Subject<CollectionRemoveEvent<T>> remove;
        [NonSerialized] private Subject<CollectionReplaceEvent<T>> replace;
        [NonSerialized] private Subject<int> countChanged;

        public ReactiveCollection() { }
        public ReactiveCollection(IEnumerable<T> collection)
        {
            foreach (var item in collection) Items.Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            add?.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            remove?.OnNext(new CollectionRemoveEvent<T>(index, old));
            countChanged?.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            replace?.OnNext(new CollectionReplaceEvent<T>(index, old, item));
        }

        /// <summary>
        /// Clearing raises no per-item remove events, which matches UniRx, but UniRx also signals
        /// ObserveReset on Clear, and this stub has no such stream.
        /// </summary>
        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            if (before > 0) countChanged?.OnNext(Count);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => add ??= new Subject<CollectionAddEvent<T>>();
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => remove ??= new Subject<CollectionRemoveEvent<T>>();
        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() => replace ??= new Subject<CollectionReplaceEvent<T>>();

        public IObservable<int> ObserveCountChanged() => countChanged ??= new Subject<int>();
    }

    public static class ReactiveCollectionExtensions
    {
        public static ReactiveCollection<T> ToReactiveCollection<T>(this IEnumerable<T> source) => new ReactiveCollection<T>(source);
    }
}
