// Stand-in for UniRx's ReactiveDictionary<TKey, TValue>: a dictionary that reports adds and replaces.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public struct DictionaryAddEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }
        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }
    }

    public struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }
        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue) { Key = key; OldValue = oldValue; NewValue = newValue; }
    }

    [Serializable]
    public class ReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>
    {
        [UnityEngine.SerializeField] private Dictionary<TKey, TValue> inner;
        [NonSerialized] private Subject<DictionaryAddEvent<TKey, TValue>> add;
        [NonSerialized] private Subject<DictionaryReplaceEvent<TKey, TValue>> replace;

        public ReactiveDictionary() => inner = new Dictionary<TKey, TValue>();
        public ReactiveDictionary(Dictionary<TKey, TValue> innerDictionary) => inner = innerDictionary;

        public TValue this[TKey key]
        {
            get => inner[key];
            set
            {
                if (inner.TryGetValue(key, out var old))
                {
                    inner[key] = value;
                    replace?.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, old, value));
                }
                else
                {
                    inner[key] = value;
                    add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                }
            }
        }

        public int Count => inner.Count;
        public bool IsReadOnly => false;
        public Dictionary<TKey, TValue>.ValueCollection Values => inner.Values;
        ICollection<TKey> IDictionary<TKey, TValue>.Keys => inner.Keys;
        ICollection<TValue> IDictionary<TKey, TValue>.Values => inner.Values;
        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => inner.Keys;
        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => inner.Values;

        public void Add(TKey key, TValue value)
        {
            inner.Add(key, value);
            add?.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
        }

        /// <summary>
        /// Removing a key raises no event here, unlike UniRx, whose ReactiveDictionary reports the
        /// removal through ObserveRemove and ObserveCountChanged.
        /// </summary>
        public bool Remove(TKey key) => inner.Remove(key);

        /// <summary>
        /// Clearing raises no event here, unlike UniRx, which signals ObserveReset and a count
        /// change.
        /// </summary>
        public void Clear() => inner.Clear();

        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => add ??= new Subject<DictionaryAddEvent<TKey, TValue>>();
        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => replace ??= new Subject<DictionaryReplaceEvent<TKey, TValue>>();

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item);
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) =>
            ((ICollection<KeyValuePair<TKey, TValue>>)inner).Contains(item) && Remove(item.Key);

        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => inner.GetEnumerator();
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => inner.GetEnumerator();
    }

    public static class ReactiveDictionaryExtensions
    {
        public static ReactiveDictionary<TKey, TValue> ToReactiveDictionary<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) =>
            new ReactiveDictionary<TKey, TValue>(dictionary);
    }
}
