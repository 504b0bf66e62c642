// Stand-in for UniRx's disposables: CompositeDisposable, Disposable.Empty/Create and AddTo.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        /// <summary>
        /// No lock guards this list, unlike UniRx's CompositeDisposable, which locks around each
        /// change.
        /// </summary>
        private readonly List<IDisposable> items = new List<IDisposable>();

        public bool IsDisposed { get; private set; }
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public CompositeDisposable() { }

        public void Add(IDisposable item)
        {
            // A null item is ignored here, while UniRx's CompositeDisposable throws
            // ArgumentNullException.
            if (item == null) return;
            if (IsDisposed) item.Dispose();
            else items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            if (!items.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        /// <summary>Disposes every item and stays usable.</summary>
        public void Clear()
        {
            var current = items.ToArray();
            items.Clear();
            foreach (var d in current) d.Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) => items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = new AnonymousDisposable(null);

        public static IDisposable Create(Action dispose) => new AnonymousDisposable(dispose);

        private sealed class AnonymousDisposable : IDisposable
        {
            private Action dispose;
            public AnonymousDisposable(Action dispose) => this.dispose = dispose;

            public void Dispose()
            {
                var d = dispose;
                dispose = null;
                d?.Invoke();
            }
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes when the component's game object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, UnityEngine.Component component) where T : IDisposable
        {
            if (component == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return disposable.AddTo(component.gameObject);
        }

        public static T AddTo<T>(this T disposable, UnityEngine.GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
